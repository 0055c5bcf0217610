/*
 * Exposes the clickable area of a button-style cell to UI Automation as a single child named
 * "Button". The check, on/off and push button cell providers each create one of these. Its
 * rectangle is the cell's ButtonRect shifted by the origin of the ancestor three levels above the
 * cell provider.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class ButtonProvider : BaseProvider
    {
        public ButtonProvider(CellBaseProvider parentProvider)
        {
            this.ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public ButtonValueCell Cell
        {
            get
            {
                // The cast requires the parent's cell to be a ButtonValueCell; any other cell type
                // throws InvalidCastException.
                return (ButtonValueCell)ParentProvider.Cell;
            }
        }

        public VariableArrayInstrument Instrument
        {
            get
            {
                return ParentProvider.Instrument;
            }
        }

        public override string Name
        {
            get { return "Button"; }
        }

        public CellBaseProvider ParentProvider { get; }

        public Row Row
        {
            get
            {
                return ParentProvider.Row;
            }
        }

        /// <summary>
        /// Only X and Y are offset; width and height stay as they are in ButtonRect.
        /// </summary>
        public Rect GetBounds()
        {
            var parentRect = ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;
            var childRect = Cell.ButtonRect.ToRect();
            childRect.X += parentRect.X;
            childRect.Y += parentRect.Y;
            return childRect;
        }

        public override System.Windows.Automation.Provider.IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }
    }
}
