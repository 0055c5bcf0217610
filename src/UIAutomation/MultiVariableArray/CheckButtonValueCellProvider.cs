/*
 * Exposes a check button cell to UI Automation as a cell named "Check Button" with one button
 * child, created once in the constructor.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class CheckButtonValueCellProvider : CellBaseProvider
    {
        public CheckButtonValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Check Button")
        {
            ButtonProvider = new ButtonProvider(this);
        }

        public ButtonProvider ButtonProvider { get; }

        public new CheckButtonValueCell Cell
        {
            get
            {
                return (CheckButtonValueCell)base.Cell;
            }
        }

        /// <summary>
        /// The button is the only child, so first and last child are the same instance.
        /// </summary>
        public override IRawElementProviderFragment GetFirstChild()
        {
            return ButtonProvider;
        }

        public override IRawElementProviderFragment GetLastChild()
        {
            return ButtonProvider;
        }
    }
}
