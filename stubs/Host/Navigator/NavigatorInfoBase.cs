// Stand-in for the host framework: the base of a navigator entry, holding its elements,
// commands and children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.Visualization.DragAndDrop;

namespace torneTec.Visualization.Navigator
{
    public abstract class NavigatorInfoBase : INavigatorInfo
    {
        protected NavigatorInfoBase()
        {
        }

        /// <summary>The entry's elements; derived entries fill them through ElementsInternal.</summary>
        public IReadOnlyList<NavigatorItemElement> Elements => ElementsInternal;

        protected List<NavigatorItemElement> ElementsInternal { get; } = new List<NavigatorItemElement>();

        /// <summary>The entry's commands; derived entries fill them through CommandsInternal.</summary>
        public IReadOnlyList<NavigatorCommand> Commands => CommandsInternal;

        protected List<NavigatorCommand> CommandsInternal { get; } = new List<NavigatorCommand>();

        public INavigatorInfos Children { get; protected set; }

        /// <summary>Set by the navigator view that shows the entry; null while none does.</summary>
        public INavigatorNotificationSink NotificationSink { get; set; }

        public virtual IDragDataProvider DragDataProvider => null;

        /// <summary>True while any child entry is in alert.</summary>
        public virtual bool IsAlert
        {
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (var child in Children)
                {
                    if (child != null && child.IsAlert)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public virtual bool IsSelected => false;

        public virtual void Select()
        {
        }

        public virtual void AddToSelection()
        {
        }

        public virtual void DeselectInternal()
        {
        }

        /// <summary>Re-reads every element and tells the view.</summary>
        public void UpdateContent()
        {
            foreach (var element in ElementsInternal)
            {
                element.UpdateContent();
            }
            NotificationSink?.OnContentChanged();
        }

        /// <summary>The parent's content changed: the children are told in turn.</summary>
        public virtual void OnParentContentChanged()
        {
            if (Children == null)
            {
                return;
            }
            foreach (var child in Children)
            {
                child?.OnParentContentChanged();
            }
        }

        public virtual void OnDragEnter(DragEventArgs e)
        {
        }

        public virtual void OnDragOver(DragEventArgs e)
        {
        }

        public virtual void OnDragLeave(EventArgs e)
        {
        }

        public virtual void OnDragDrop(DragEventArgs e)
        {
        }
    }

    /// <summary>A command offered on a navigator entry (its context menu in the host's navigator).</summary>
    public abstract class NavigatorCommand
    {
        protected NavigatorCommand(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public virtual bool IsEnabled => true;

        public abstract void Execute();

        public override string ToString() => Text;
    }

    /// <summary>Enumerates a navigator list by index.</summary>
    public class NavigatorInfoEnumerator : IEnumerator<INavigatorInfo>
    {
        private readonly INavigatorInfos infos;
        private int index = -1;

        public NavigatorInfoEnumerator(INavigatorInfos infos)
        {
            this.infos = infos;
        }

        public INavigatorInfo Current => index >= 0 && index < infos.Count ? infos[index] : null;

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            if (infos == null || index + 1 >= infos.Count)
            {
                return false;
            }
            index++;
            return true;
        }

        public void Reset()
        {
            index = -1;
        }

        public void Dispose()
        {
        }
    }
}
