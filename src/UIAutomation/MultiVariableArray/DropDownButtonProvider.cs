/*
 * Exposes the arrow part of a combo box renderer in an alphanumeric cell to UI Automation, named
 * "Button" with a fixed control type id. It follows the text box among the cell's children and is
 * the last child when the renderer is a combo box. The text box provider reads this provider's
 * width to trim its own.
 */
using torneTec.Visualization.Instruments.VariableVisualization;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class DropDownButtonProvider : BaseProvider
    {
        public DropDownButtonProvider(AlphanumericValueCellProvider parentProvider)
        {
            this.ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public override int ControlTypePropertyId
        {
            get { return 50000; }
        }

        public override string Name
        {
            get { return "Button"; }
        }

        private IVariableVisualization2 CurrentControlRenderer
        {
            get
            {
                return ParentProvider.CurrentControlRenderer;
            }
        }

        private AlphanumericValueCellProvider ParentProvider { get; }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        public override IRawElementProviderFragment GetPreviousSibling()
        {
            return ParentProvider.SimpleTextBoxVisualizationProvider;
        }

        internal Rect GetBounds()
        {
            // For any other renderer the cell's Bounds are returned with no ancestor offset.
            var bounds = ParentProvider.Cell.Bounds.ToRect();
            if (CurrentControlRenderer is ComboBoxVisualization comboBoxVisualization)
            {
                var parentBounds = ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;
                // Example: cell bounds (50, 10, 120, 20), an ancestor at (300, 400) and an arrow
                // width of 16 give X = 50 + 300 + 120 - 16 = 454, Y = 410 and width 14.
                bounds.X = bounds.X + (parentBounds.X + bounds.Width - comboBoxVisualization.ArrowSize.Width);
                bounds.Y += parentBounds.Y;
                bounds.Width = comboBoxVisualization.ArrowSize.Width - 2;
            }

            return bounds;
        }
    }
}
