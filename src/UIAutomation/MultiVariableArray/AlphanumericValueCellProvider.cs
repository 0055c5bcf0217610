/*
 * Exposes an alphanumeric cell to UI Automation as a fragment whose children depend on the
 * renderer the cell is using at that moment. A text box child always comes first. An alphanumeric
 * text box renderer adds up and down buttons after it, a combo box renderer adds a drop-down
 * button, and any other renderer leaves the text box as the only child. The four child providers
 * are built once in the constructor and reused, so sibling links in the child classes return the
 * same instances on every call.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;
using torneTec.Visualization.Instruments.VariableVisualization;
using System.Windows;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class AlphanumericValueCellProvider : CellBaseProvider
    {
        public AlphanumericValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Alphanumeric")
        {
            SimpleTextBoxVisualizationProvider = new SimpleTextBoxVisualizationProvider(this);
            DropDownButtonProvider = new DropDownButtonProvider(this);
            UpButtonProvider = new UpButtonProvider(this);
            DownButtonProvider = new DownButtonProvider(this);
        }

        public new AlphanumericValueCell Cell
        {
            get { return (AlphanumericValueCell)base.Cell; }
        }

        /// <summary>
        /// Read through the cell on each access, so the child layout follows renderer changes
        /// without rebuilding any provider.
        /// </summary>
        public IVariableVisualization2 CurrentControlRenderer
        {
            get { return Cell.VariableVisualization.CurrentControlRenderer; }
        }

        public DownButtonProvider DownButtonProvider { get; }
        public DropDownButtonProvider DropDownButtonProvider { get; }

        public override IRawElementProviderFragment GetFirstChild()
        {
            return SimpleTextBoxVisualizationProvider;
        }

        public override IRawElementProviderFragment GetLastChild()
        {
            if (CurrentControlRenderer is AlphaNumericTextBoxVisualization)
            {
                return DownButtonProvider;
            }

            if (CurrentControlRenderer is ComboBoxVisualization)
            {
                return DropDownButtonProvider;
            }

            return SimpleTextBoxVisualizationProvider;
        }

        public SimpleTextBoxVisualizationProvider SimpleTextBoxVisualizationProvider { get; }

        public UpButtonProvider UpButtonProvider { get; }
    }
}
