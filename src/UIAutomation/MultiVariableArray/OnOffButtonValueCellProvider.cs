/*
 * Exposes an on/off button cell to UI Automation as a cell named "OnOff Button" with one button
 * child, created once in the constructor.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class OnOffButtonValueCellProvider : CellBaseProvider
    {
        public OnOffButtonValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "OnOff Button")
        {
            ButtonProvider = new ButtonProvider(this);
        }
        
        public ButtonProvider ButtonProvider { get; }

        public new OnOffButtonValueCell Cell
        {
            get
            {
                return (OnOffButtonValueCell)base.Cell;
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
