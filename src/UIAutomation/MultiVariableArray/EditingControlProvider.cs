/*
 * Exposes the Windows Forms control used while an alphanumeric cell is being edited as a UI
 * Automation fragment under the text box provider. It is a child only while the renderer reports
 * IsEditing. Bounds and the window handle are read from the live control and are marshalled onto
 * its UI thread when called from another thread. The handle lets UI Automation host the control's
 * own native provider. Point hit-testing, focus lookup and the runtime id all return null.
 */
using Behaviors;
using System;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using System.Drawing;
using System.Windows;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Instruments.VariableVisualization;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class EditingControlProvider : BaseProvider, IRawElementProviderFragmentRoot
    {
        public EditingControlProvider(SimpleTextBoxVisualizationProvider parentProvider)
        {
            ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds().ToRect(); }
        }

        public override IRawElementProviderSimple HostRawElementProvider
        {
            get
            {
                // Without a control this returns IntPtr.Zero, and then no host provider is
                // reported.
                var handle = GetWindowHandle();
                if (handle != IntPtr.Zero)
                {
                    return AutomationInteropProvider.HostProviderFromHandle(handle);
                }

                return null;
            }
        }

        public override string Name
        {
            get { return "EditingControl"; }
        }

        public SimpleTextBoxVisualizationProvider ParentProvider { get; }

        private System.Windows.Forms.Control EditingControl
        {
            // Read afresh on each access through the cell's visualization, so callers check it for
            // null each time.
            get { return ParentProvider.ParentProvider.Cell.VariableVisualization.EditingControl; }
        }

        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            return null;
        }

        public IRawElementProviderFragment GetFocus()
        {
            return null;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        public override int[] GetRuntimeId()
        {
            return null;
        }

        private Rectangle GetBounds()
        {
            if (EditingControl != null)
            {
                if (EditingControl.InvokeRequired)
                {
                    // Invoke reruns this method on the control's thread, where InvokeRequired is
                    // false, and passes back its result.
                    return (Rectangle)EditingControl.Invoke(new Func<Rectangle>(GetBounds));
                }

                // Bounds are in parent coordinates, so the parent's RectangleToScreen maps them to
                // screen coordinates.
                return EditingControl.Parent.RectangleToScreen(EditingControl.Bounds);
            }

            return Rectangle.Empty;
        }

        private IntPtr GetWindowHandle()
        {
            if (EditingControl != null)
            {
                if (EditingControl.InvokeRequired)
                {
                    // Uses the same marshalling as GetBounds, so Handle is read on the control's
                    // own thread.
                    return (IntPtr)EditingControl.Invoke(new Func<IntPtr>(GetWindowHandle));
                }

                return EditingControl.Handle;
            }

            return IntPtr.Zero;
        }
    }
}
