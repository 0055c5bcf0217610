/*
 * Exposes an indicator cell to UI Automation under the fixed name "Indicator", with no child
 * elements; bounds and navigation come from the cell base.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class IndicatorCellProvider : CellBaseProvider
    {
        public IndicatorCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Indicator")
        {
        }

        public new IndicatorCell Cell
        {
            get { return (IndicatorCell)base.Cell; }

        }
    }
}
