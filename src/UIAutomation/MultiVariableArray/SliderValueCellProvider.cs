/*
 * Exposes a slider cell to UI Automation as a cell named "Slider" whose only child is a slide
 * provider created once in the constructor.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class SliderValueCellProvider : CellBaseProvider
    {
        public SliderValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Slider")
        {
            SlideProvider = new SlideProvider(this);
        }

        public new SliderValueCell Cell
        {
            get { return (SliderValueCell)base.Cell; }
        }

        public SlideProvider SlideProvider { get; }

        /// <summary>
        /// First and last child are the same instance, so the cell has exactly one child.
        /// </summary>
        public override IRawElementProviderFragment GetFirstChild()
        {
            return SlideProvider;
        }

        public override IRawElementProviderFragment GetLastChild()
        {
            return SlideProvider;
        }
    }
}
