// Stand-in for the host framework: the interfaces between a variable visualization (the control a
// value cell hosts) and the window or cell that hosts it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.VariableVisualization
{
    /// <summary>The window (or cell) a visualization draws into.</summary>
    public interface IParentWindow
    {
        bool Capture { get; set; }

        Cursor Cursor { get; set; }

        /// <summary>The control that parents the editing controls.</summary>
        Control Parent { get; }

        void Invalidate(Rectangle rect);
    }

    /// <summary>A parent window that is told when the preferred size of its content changes.</summary>
    public interface ISizeReceivingParentWindow : IParentWindow
    {
        void RefreshExtent();
    }

    /// <summary>An editing control that a visualization (or a cell) opens for input.</summary>
    public interface IEditingControl
    {
        event EventHandler ControlDeleted;

        void DeleteControl();
    }

    /// <summary>A parent window that sizes and shows the editing controls created for it.</summary>
    public interface IEditingControlCreatedReceiver
    {
        void ControlCreated(IEditingControl control);
    }

    public interface IVariableVisualization
    {
        Rectangle Position { get; }
    }

    public interface IVariableVisualization2
    {
        bool IsEditing { get; }
    }

    /// <summary>Implemented by the variable managers: creates the visualization for their variable.</summary>
    public interface IVariableVisualizationProvider
    {
        IVariableVisualization CreateVariableVisualization();
    }
}
