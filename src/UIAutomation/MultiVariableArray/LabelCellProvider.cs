/*
 * Exposes a label cell to UI Automation with no children. Its name joins the fixed "Label" with
 * the cell's current display string.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class LabelCellProvider : CellBaseProvider
    {
        public LabelCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Label")
        {
        }

        public new LabelCell Cell
        {
            get { return (LabelCell)base.Cell; }
        }

        /// <summary>
        /// Example: display string "42" gives "Label - 42".
        /// </summary>
        public override string Name => base.Name + " - " + Cell.DisplayString;
    }
}
