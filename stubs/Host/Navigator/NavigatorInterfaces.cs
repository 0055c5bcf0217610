// Stand-in for the host framework: the interfaces by which the host's navigator (the tree of
// instruments and their elements) reads and drives navigator entries.
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.Visualization.DragAndDrop;

namespace torneTec.Visualization.Navigator
{
    /// <summary>One entry of the navigator tree.</summary>
    public interface INavigatorInfo
    {
        IReadOnlyList<NavigatorItemElement> Elements { get; }

        IReadOnlyList<NavigatorCommand> Commands { get; }

        INavigatorInfos Children { get; }

        INavigatorNotificationSink NotificationSink { get; set; }

        IDragDataProvider DragDataProvider { get; }

        bool IsAlert { get; }

        bool IsSelected { get; }

        void Select();

        void AddToSelection();

        void DeselectInternal();

        void UpdateContent();

        void OnParentContentChanged();

        void OnDragEnter(DragEventArgs e);

        void OnDragOver(DragEventArgs e);

        void OnDragLeave(System.EventArgs e);

        void OnDragDrop(DragEventArgs e);
    }

    /// <summary>The child entries of a navigator entry.</summary>
    public interface INavigatorInfos : IEnumerable<INavigatorInfo>
    {
        int Count { get; }

        INavigatorInfo this[int index] { get; }

        bool Expanded { get; set; }

        /// <summary>The navigator view gives the list the sink through which it is told of changes.</summary>
        void SetNotificationSink(INavigatorInfosCallback sink);
    }

    /// <summary>Told by a child list when its entries change.</summary>
    public interface INavigatorInfosCallback
    {
        void OnChildAdded(INavigatorInfo child);

        void OnChildRemoved(INavigatorInfo child);

        void OnCollectionChanged();
    }

    /// <summary>The navigator view's side of one entry.</summary>
    public interface INavigatorNotificationSink
    {
        /// <summary>Selects the entry in the view.</summary>
        void Select();

        /// <summary>The entry's selection state changed; the view re-reads it.</summary>
        void OnSelectionStateChanged();

        /// <summary>The entry's elements changed; the view re-reads them.</summary>
        void OnContentChanged();
    }

    /// <summary>An object that has a navigator entry.</summary>
    public interface INavigatorInfoAccess
    {
        INavigatorInfo NavigatorInfo { get; }
    }

    /// <summary>An object that has a list of navigator entries.</summary>
    public interface INavigatorInfosAccess
    {
        INavigatorInfos NavigatorInfos { get; }
    }

    /// <summary>An entry that can be deleted from the navigator: Deleting, Delete, Deleted per entry.</summary>
    public interface INavigatorDeleteSupport
    {
        bool IsDeletingPossible { get; }

        void Deleting();

        void Delete();

        void Deleted();
    }

    public enum SupportedVariableCharacteristicsMode
    {
        AllVariableCharacteristics,
        CustomVariableCharacteristics,
    }

    public enum SupportsMultiConnection
    {
        NotSupported,
        SupportedForPasteAction,
    }
}
