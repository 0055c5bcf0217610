/*
 * Exposes a min/max cell to UI Automation under the fixed name "MinMax", with no child elements;
 * bounds and navigation come from the cell base.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class MinMaxCellProvider : CellBaseProvider
    {
        public MinMaxCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "MinMax")
        {
        }

        public new MinMaxCell Cell
        {
            get { return (MinMaxCell)base.Cell; }
        }
    }
}
