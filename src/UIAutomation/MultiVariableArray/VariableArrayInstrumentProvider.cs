/*
 * Roots the UI Automation fragment tree for a variable array instrument hosted in a Windows Forms
 * control. It is its own fragment root, its host provider comes from the control's window handle,
 * and its two children are the header strip and the grid. Both child providers are created once in
 * the constructor and keep this instance as their parent for bounds and sibling links. Members
 * that read the control marshal to its UI thread through Invoke when called from another thread.
 */
using System;
using System.Windows;
using System.Windows.Automation.Provider;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class VariableArrayInstrumentProvider : InstrumentCoreProvider, IRawElementProviderFragmentRoot
    {

        public override Rect BoundingRectangle => GetBounds();
        public override string ClassName => Instrument.GetType().Name;
        public override IRawElementProviderFragmentRoot FragmentRoot => this;
        public override IRawElementProviderSimple HostRawElementProvider
            => AutomationInteropProvider.HostProviderFromHandle(GetHandle());
        public override string Name => Instrument.Name;

        internal VariableArrayInstrument Instrument { get; }

        internal InstrumentHeaderProvider InstrumentHeaderProvider { get; }

        internal VariableRowArrayProvider VariableRowArrayProvider { get; }

        private System.Windows.Forms.Control Control { get; }

        public VariableArrayInstrumentProvider(VariableArrayInstrument instrument, System.Windows.Forms.Control control)
        {
            Instrument = instrument;
            Control = control;

            InstrumentHeaderProvider = new InstrumentHeaderProvider(this);
            VariableRowArrayProvider = new VariableRowArrayProvider(this);

        }

        public IRawElementProviderFragment? ElementProviderFromPoint(double x, double y)
        {
            return null;
        }

        public override IRawElementProviderFragment? GetFirstChild() => InstrumentHeaderProvider;

        public IRawElementProviderFragment? GetFocus()
        {
            return null;
        }
        public override IRawElementProviderFragment? GetLastChild() => VariableRowArrayProvider;

        public override int[]? GetRuntimeId()
        {
            return null;
        }

        private Rect GetBounds()
        {
            // A call from another thread is re-run on the control's thread, and the boxed result
            // is unboxed.
            if (Control.InvokeRequired)
            {
                return (Rect)Control.Invoke(GetBounds);
            }

            System.Drawing.Rectangle globalBounds = Control.RectangleToScreen(Control.ClientRectangle);

            System.Drawing.Rectangle headerBounds = Instrument.Header.Bounds;
            // Grows the client rectangle upward by the header height and keeps the bottom edge
            // fixed: a client area at (10, 100, 200, 150) with a 20 pixel header becomes (10, 80,
            // 200, 170).
            globalBounds.Height += headerBounds.Height;
            globalBounds.Y -= headerBounds.Height;

            IBorder border = Instrument.InstrumentBorder;
            if (border.Enabled && border.Visible)
            {
                // Each side widens by the border width plus one bevel width for each bevel that is
                // not bevelNone. A width of 2 with only an inner bevel of 1 inflates by 3, turning
                // (10, 80, 200, 170) into (7, 77, 206, 176).
                int inflateBy = border.Width;
                inflateBy += (border.BevelInnerStyle is not torneTec.Common.Automation.Enums.BevelStyleConstants.bevelNone) ? border.BevelWidth : 0;
                inflateBy += (border.BevelOuterStyle is not torneTec.Common.Automation.Enums.BevelStyleConstants.bevelNone) ? border.BevelWidth : 0;
                globalBounds.Inflate(inflateBy, inflateBy);
            }

            return globalBounds.ToRect();
        }

        private nint GetHandle()
        {
            if (Control.InvokeRequired)
            {
                return (nint)Control.Invoke(GetHandle);
            }

            return Control.Handle;
        }
    }
}
