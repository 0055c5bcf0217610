/*
 * Exposes a push button cell to UI Automation as a cell named "Push Button" with one button child,
 * created once in the constructor.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class PushButtonValueCellProvider : CellBaseProvider
    {
        public PushButtonValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Push Button")
        {
            ButtonProvider = new ButtonProvider(this);
        }

        public ButtonProvider ButtonProvider { get; }

        public new PushButtonValueCell Cell
        {
            get
            {
                return (PushButtonValueCell)base.Cell;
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
