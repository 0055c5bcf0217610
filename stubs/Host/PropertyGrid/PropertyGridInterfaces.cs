// Stand-in for the host framework: the interfaces through which the host's property grid and the
// objects it shows talk to each other.
using System;
using torneTec.Common.UndoService;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>An object shown in the grid that is told when the grid's selection changes.</summary>
    public interface ISelectionChangedCallback
    {
    }

    /// <summary>A list whose order the grid may change.</summary>
    public interface IPropertyGridSortableList
    {
    }

    /// <summary>A list shown in the grid that reports changes of its items.</summary>
    public interface INotifyListItemChanged
    {
        event EventHandler ListItemChanged;
    }

    public delegate void ObjectChangedEventHandler(object sender, EventArgs e);

    /// <summary>A wrapper shown in the grid whose wrapped object can change; the grid then refreshes.</summary>
    public interface INotifyObjectChanged
    {
        event ObjectChangedEventHandler ObjectChanged;
    }

    /// <summary>Opens the configuration of one or more objects (in the host: in the property grid).</summary>
    public interface IConfigurationProvider
    {
        void ConfigureSingleObject(object obj, IUndoStack undoStack, string captionString);

        void ConfigureMultipleObjects(object[] objects, IUndoStack undoStack, string captionString);
    }

    /// <summary>The host's property grid, as a client component of an instrument.</summary>
    public interface IXGrid
    {
    }

    /// <summary>A property grid that can hold back its refresh while several properties change.</summary>
    public interface IXGridPropertyNotifyChanged
    {
        void PropertyChangeStart();

        void PropertyChangeStop();
    }
}
