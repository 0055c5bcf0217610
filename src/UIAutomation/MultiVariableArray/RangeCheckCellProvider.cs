/*
 * Exposes a range check cell to UI Automation under the fixed name "RangeCheck", with no child
 * elements; bounds and navigation come from the cell base.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class RangeCheckCellProvider : CellBaseProvider
    {
        public RangeCheckCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "RangeCheck")
        {
        }

        public new RangeCheckCell Cell
        {
            get { return (RangeCheckCell)base.Cell; }
        }
    }
}
