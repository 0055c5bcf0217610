/*
 * Exposes a bar cell to UI Automation under the fixed name "Bar", with no child elements; bounds
 * and sibling navigation come from the cell base.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class BarValueCellProvider : CellBaseProvider
    {
        public BarValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Bar")
        {
        }

        public new BarValueCell Cell
        {
            get { return (BarValueCell)base.Cell; }
        }
    }
}
