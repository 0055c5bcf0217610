/*
 * Exposes the draggable part of a slider cell to UI Automation as the cell's single child, named
 * "Slide".
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class SlideProvider : BaseProvider
    {
        public SlideProvider(SliderValueCellProvider parentProvider)
        {
            this.ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public override string Name
        {
            get { return "Slide"; }
        }

        private SliderValueCell Cell
        {
            get { return ParentProvider.Cell; }
        }

        private SliderValueCellProvider ParentProvider { get; }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        private Rect GetBounds()
        {
            var parentRect = ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;
            // HotRect is treated as relative to the ancestor three levels above the cell provider:
            // a hot rect at (40, 5, 60, 10) under an ancestor at (300, 400) maps to (340, 405, 60,
            // 10).
            var cellRect = Cell.HotRect.ToRect();
            cellRect.X += parentRect.X;
            cellRect.Y += parentRect.Y;
            return cellRect;
        }
    }
}
