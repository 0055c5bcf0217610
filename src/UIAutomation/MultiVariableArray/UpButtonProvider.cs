/*
 * Exposes the upper half of an alphanumeric cell's spin button to UI Automation, with a fixed
 * control type id. Among the cell's children it sits between the text box and the down button. The
 * text box provider also reads its width to shorten itself. Under any renderer other than an
 * alphanumeric text box, its bounds are Rect.Empty.
 */
using torneTec.Visualization.Instruments.VariableVisualization;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class UpButtonProvider : BaseProvider
    {
        public UpButtonProvider(AlphanumericValueCellProvider parentProvider)
        {
            ParentProvider = parentProvider;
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
            get { return "UpButton"; }
        }

        private IVariableVisualization2 CurrentControlRenderer
        {
            get { return ParentProvider.CurrentControlRenderer; }
        }

        private AlphanumericValueCellProvider ParentProvider { get; }

        /// <summary>
        /// Returned whatever the renderer is, since these sibling links do not check the renderer
        /// type.
        /// </summary>
        public override IRawElementProviderFragment GetNextSibling()
        {
            return ParentProvider.DownButtonProvider;
        }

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
            if (CurrentControlRenderer is AlphaNumericTextBoxVisualization alphanumericTextBoxVisualization)
            {
                // Example: a spin rect of (100, 20, 16, 20) under an ancestor at (300, 400) gives
                // (400, 420, 16, 10), the top half; the down button takes the bottom half at Y =
                // 430.
                var buttonBounds = ((SpinButtonItem)alphanumericTextBoxVisualization.SpinButton).Rect.ToRect();
                var parentBounds = ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;

                buttonBounds.X += parentBounds.X;
                buttonBounds.Y += parentBounds.Y;
                buttonBounds.Height = buttonBounds.Height / 2;

                return buttonBounds;
            }

            return Rect.Empty;
        }
    }
}
