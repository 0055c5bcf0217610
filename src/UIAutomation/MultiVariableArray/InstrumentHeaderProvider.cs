/*
 * Represents the instrument's header strip as the first child of the instrument root, with the
 * grid provider as its next sibling.
 */
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.UIAutomation.MultiVariableArray;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class InstrumentHeaderProvider : BaseProvider
    {
        public override Rect BoundingRectangle => GetBounds();
        public override string Name => "Header";
        private VariableArrayInstrumentProvider ParentProvider { get; }

        public InstrumentHeaderProvider(VariableArrayInstrumentProvider parentProvider)
        {
            ParentProvider = parentProvider;
        }

        public override IRawElementProviderFragment? GetNextSibling() => ParentProvider.VariableRowArrayProvider;

        public override IRawElementProviderFragment? GetParent() => ParentProvider;

        private Rect GetBounds()
        {
            // Keeps the instrument's screen X, Y and width and replaces only the height, so the
            // strip sits at the top of the rectangle the instrument provider reports, border
            // included.
            Rect bounds = ParentProvider.BoundingRectangle;
            bounds.Height = ParentProvider.Instrument.Header.Bounds.Height;
            return bounds;
        }
    }
}
