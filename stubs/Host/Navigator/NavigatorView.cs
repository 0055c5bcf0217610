// Stand-in for the host framework: the navigator window, a tree of navigator entries. It
// attaches itself to the entries as their notification sink, selects an entry when the user
// selects its node, offers the entry's commands as context menu and runs searches.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.Visualization.Searching;

namespace torneTec.Visualization.Navigator
{
    public class NavigatorView : TreeView
    {
        private bool updatingSelection;

        public NavigatorView()
        {
            HideSelection = false;
        }

        /// <summary>Shows the entry (an instrument's navigator info) and its children as a root node.</summary>
        public TreeNode AddRoot(INavigatorInfo info)
        {
            var node = CreateNode(info);
            Nodes.Add(node);
            return node;
        }

        /// <summary>All shown entries that match the criterion, in tree order.</summary>
        public IList<INavigatorInfo> Search(SearchCriterion criterion)
        {
            return AllNodes(Nodes).Select(n => n.Tag as INavigatorInfo).Where(i => i != null && criterion.Matches(i)).ToList();
        }

        /// <summary>The node of an entry, or null.</summary>
        public TreeNode FindNode(INavigatorInfo info) => AllNodes(Nodes).FirstOrDefault(n => ReferenceEquals(n.Tag, info));

        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (var child in AllNodes(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        private TreeNode CreateNode(INavigatorInfo info)
        {
            var node = new TreeNode { Tag = info };
            info.NotificationSink = new NodeSink(this, node);
            UpdateNode(node);
            FillChildren(node);
            var commands = info.Commands;
            if (commands != null && commands.Count > 0)
            {
                var menu = new ContextMenuStrip();
                menu.Opening += (s, e) =>
                {
                    menu.Items.Clear();
                    foreach (var command in commands)
                    {
                        var item = new ToolStripMenuItem(command.Text) { Enabled = command.IsEnabled };
                        item.Click += (s2, e2) => command.Execute();
                        menu.Items.Add(item);
                    }
                };
                node.ContextMenuStrip = menu;
            }
            return node;
        }

        private void FillChildren(TreeNode node)
        {
            var children = ((INavigatorInfo)node.Tag).Children;
            node.Nodes.Clear();
            if (children == null)
            {
                return;
            }
            children.SetNotificationSink(new ChildrenSink(this, node));
            foreach (var child in children)
            {
                node.Nodes.Add(CreateNode(child));
            }
            if (children.Expanded)
            {
                node.Expand();
            }
        }

        private static void UpdateNode(TreeNode node)
        {
            var info = (INavigatorInfo)node.Tag;
            node.Text = string.Join(" ", info.Elements.OfType<NavigatorItemTextElement>().Select(e => e.Text).Where(t => !string.IsNullOrEmpty(t)));
            node.ToolTipText = info.Elements.Select(e => e.ToolTipText).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? string.Empty;
            node.ForeColor = info.IsAlert ? System.Drawing.Color.Red : System.Drawing.SystemColors.WindowText;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (!updatingSelection && e.Node?.Tag is INavigatorInfo info)
            {
                info.Select();
            }
        }

        private sealed class NodeSink : INavigatorNotificationSink
        {
            private readonly NavigatorView view;
            private readonly TreeNode node;

            public NodeSink(NavigatorView view, TreeNode node)
            {
                this.view = view;
                this.node = node;
            }

            public void Select()
            {
                view.updatingSelection = true;
                try
                {
                    view.SelectedNode = node;
                }
                finally
                {
                    view.updatingSelection = false;
                }
            }

            public void OnSelectionStateChanged()
            {
                node.NodeFont = ((INavigatorInfo)node.Tag).IsSelected ? new System.Drawing.Font(view.Font, System.Drawing.FontStyle.Bold) : null;
            }

            public void OnContentChanged()
            {
                UpdateNode(node);
            }
        }

        private sealed class ChildrenSink : INavigatorInfosCallback
        {
            private readonly NavigatorView view;
            private readonly TreeNode node;

            public ChildrenSink(NavigatorView view, TreeNode node)
            {
                this.view = view;
                this.node = node;
            }

            public void OnChildAdded(INavigatorInfo child) => view.FillChildren(node);

            public void OnChildRemoved(INavigatorInfo child) => view.FillChildren(node);

            public void OnCollectionChanged() => view.FillChildren(node);
        }
    }
}
