/*
 * Exposes a display cell to UI Automation under the fixed name "Display", with no child elements;
 * bounds and navigation come from the cell base.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class DisplayValueCellProvider : CellBaseProvider
    {
        public DisplayValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Display")
        {
        }

        public new DisplayValueCell Cell
        {
            get { return (DisplayValueCell)base.Cell; }
        }
    }
}
