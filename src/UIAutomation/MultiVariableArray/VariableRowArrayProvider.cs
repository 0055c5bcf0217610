/*
 * Represents the grid area of the instrument, the second child of the instrument root after the
 * header strip. Its first child is the column header band and its last child is the row
 * collection; both are created once in the constructor. Its screen rectangle is the base that the
 * header root cell and the row providers offset their own positions against.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.UIAutomation.MultiVariableArray;
using System.Windows.Automation.Provider;
using System.Windows;
using System.Drawing;
using torneTec.Visualization;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class VariableRowArrayProvider : BaseProvider
    {
        public override Rect BoundingRectangle => GetBounds().ToRect();
        public override string Name => "Grid";
        public VariableArrayInstrumentProvider ParentProvider { get; }
        public VariableRowCollectionProvider VariableRowCollectionProvider { get; }
        internal ColumnCollectionProvider ColumnCollectionProvider { get; }
        internal VariableArrayInstrument Instrument => ParentProvider.Instrument;

        public VariableRowArrayProvider(VariableArrayInstrumentProvider parentProvider)
        {
            ParentProvider = parentProvider;

            ColumnCollectionProvider = new ColumnCollectionProvider(this);
            VariableRowCollectionProvider = new VariableRowCollectionProvider(this);
        }

        public override IRawElementProviderFragment GetFirstChild() => ColumnCollectionProvider;

        public override IRawElementProviderFragment GetLastChild() => VariableRowCollectionProvider;

        public override IRawElementProviderFragment GetParent() => ParentProvider;

        public override IRawElementProviderFragment GetPreviousSibling() => ParentProvider.InstrumentHeaderProvider;

        private Rectangle GetBounds()
        {
            // Without a grid control the bounds are Rectangle.Empty, a zero-sized rectangle at the
            // origin.
            if (Instrument.VariableRowArray is not null)
            {
                // Re-runs on the grid control's thread when called from elsewhere, because the
                // screen conversion reads the control.
                if (Instrument.VariableRowArray.InvokeRequired)
                {
                    return (Rectangle)Instrument.VariableRowArray.Invoke(GetBounds);
                }

                return Instrument.VariableRowArray.RectangleToScreen(Instrument.VariableRowArray.ClientRectangle);
            }

            return Rectangle.Empty;
        }

    }
}
