// Stand-in for the host framework: the generic dialog that lists the elements of a
// ConfigurationCollectionDescriptor, shows the selected one in a property grid and adds,
// deletes and moves elements through the descriptor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid.Dialogs
{
    public class ConfigurationDialog : Form
    {
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill };
        private readonly Button addButton = new Button { Text = "Add", AutoSize = true };
        private readonly Button deleteButton = new Button { Text = "Delete", AutoSize = true };
        private readonly Button upButton = new Button { Text = "Up", AutoSize = true };
        private readonly Button downButton = new Button { Text = "Down", AutoSize = true };
        private readonly Button closeButton = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.OK };
        private readonly Dictionary<TreeNode, ConfigurationCollectionDescriptor> owners = new Dictionary<TreeNode, ConfigurationCollectionDescriptor>();
        private ConfigurationCollectionDescriptor items;

        public ConfigurationDialog()
        {
            Size = new Size(640, 420);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.LeftToRight };
            buttons.Controls.AddRange(new Control[] { addButton, deleteButton, upButton, downButton, closeButton });
            Controls.Add(grid);
            Controls.Add(tree);
            Controls.Add(buttons);
            AcceptButton = closeButton;
            CancelButton = closeButton;

            tree.AfterSelect += (s, e) => OnSelectionChanged();
            grid.PropertyValueChanged += (s, e) => RefreshTexts(tree.Nodes);
            addButton.Click += (s, e) => AddElement();
            deleteButton.Click += (s, e) => DeleteElement();
            upButton.Click += (s, e) => MoveElement(up: true);
            downButton.Click += (s, e) => MoveElement(up: false);
            UpdateButtons();
        }

        /// <param name="caption">The dialog's caption.</param>
        public ConfigurationDialog(string caption)
            : this()
        {
            Caption = caption;
        }

        public string Caption
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>The collection whose elements the dialog lists.</summary>
        public ConfigurationCollectionDescriptor Items
        {
            get => items;
            set
            {
                items = value;
                Rebuild(null);
            }
        }

        /// <summary>The descriptor of the selected element, or null.</summary>
        public ConfigurationDescriptor SelectedDescriptor => tree.SelectedNode?.Tag as ConfigurationDescriptor;

        private ConfigurationCollectionDescriptor SelectedOwner => tree.SelectedNode != null && owners.TryGetValue(tree.SelectedNode, out var owner) ? owner : items;

        private void Rebuild(object selectInstance)
        {
            tree.BeginUpdate();
            tree.Nodes.Clear();
            owners.Clear();
            if (items != null)
            {
                AddNodes(tree.Nodes, items);
            }
            tree.ExpandAll();
            tree.EndUpdate();
            tree.SelectedNode = selectInstance == null ? null : FindNode(tree.Nodes, selectInstance);
            OnSelectionChanged();
        }

        private void AddNodes(TreeNodeCollection nodes, ConfigurationCollectionDescriptor collection)
        {
            foreach (var descriptor in collection.Items ?? Enumerable.Empty<ConfigurationDescriptor>())
            {
                var node = new TreeNode(descriptor.Text) { Tag = descriptor };
                owners[node] = collection;
                nodes.Add(node);
                var sub = descriptor.SubElements;
                if (sub != null)
                {
                    AddNodes(node.Nodes, sub);
                }
            }
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, object instance)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is ConfigurationDescriptor d && d.Instance != null && d.Instance.Equals(instance))
                {
                    return node;
                }
                var found = FindNode(node.Nodes, instance);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void RefreshTexts(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is ConfigurationDescriptor d)
                {
                    node.Text = d.Text;
                }
                RefreshTexts(node.Nodes);
            }
        }

        private void OnSelectionChanged()
        {
            grid.SelectedObject = SelectedDescriptor?.Instance;
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            var owner = SelectedOwner;
            var selected = SelectedDescriptor;
            addButton.Enabled = owner != null && owner.IsAddSupported();
            deleteButton.Enabled = owner != null && selected != null && owner.IsDeletingSupported(selected);
            upButton.Enabled = owner != null && selected != null && owner.IsMoveUpSupported(selected);
            downButton.Enabled = owner != null && selected != null && owner.IsMoveDownSupported(selected);
        }

        /// <summary>Adds an element to the collection of the selected element (or to Items).</summary>
        public void AddElement()
        {
            var owner = SelectedOwner;
            if (owner == null || !owner.IsAddSupported())
            {
                return;
            }
            owner.Add(owner.AddItemInfo);
            Rebuild(SelectedDescriptor?.Instance);
        }

        /// <summary>Deletes the selected element.</summary>
        public void DeleteElement()
        {
            var owner = SelectedOwner;
            var selected = SelectedDescriptor;
            if (owner == null || selected == null || !owner.IsDeletingSupported(selected))
            {
                return;
            }
            owner.BeginDeleteSelectedItems();
            try
            {
                owner.Delete(selected);
            }
            finally
            {
                owner.EndDeleteSelectedItems();
            }
            Rebuild(null);
        }

        /// <summary>Moves the selected element one place up or down.</summary>
        public void MoveElement(bool up)
        {
            var owner = SelectedOwner;
            var selected = SelectedDescriptor;
            if (owner == null || selected == null)
            {
                return;
            }
            if (up && owner.IsMoveUpSupported(selected))
            {
                owner.MoveUp(selected);
            }
            else if (!up && owner.IsMoveDownSupported(selected))
            {
                owner.MoveDown(selected);
            }
            else
            {
                return;
            }
            Rebuild(selected.Instance);
        }

        /// <summary>Selects the element whose descriptor wraps the given instance.</summary>
        public void SelectElement(object instance)
        {
            tree.SelectedNode = FindNode(tree.Nodes, instance);
            OnSelectionChanged();
        }
    }
}
