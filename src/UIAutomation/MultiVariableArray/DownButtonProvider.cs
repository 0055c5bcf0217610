/*
 * Exposes the lower half of an alphanumeric cell's spin button to UI Automation, with a fixed
 * control type id. It sits after the up button among the cell's children and is the last child
 * when the renderer is an alphanumeric text box. Under any other renderer its bounds are
 * Rect.Empty.
 */
using torneTec.Visualization.Instruments.VariableVisualization;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class DownButtonProvider : BaseProvider
    {
        public DownButtonProvider(AlphanumericValueCellProvider parentProvider)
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
            get { return "DownButton"; }
        }

        private IVariableVisualization2 CurrentControlRenderer
        {
            get { return ParentProvider.CurrentControlRenderer; }
        }

        private AlphanumericValueCellProvider ParentProvider { get; }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        public override IRawElementProviderFragment GetPreviousSibling()
        {
            return ParentProvider.UpButtonProvider;
        }

        private Rect GetBounds()
        {
            if (CurrentControlRenderer is AlphaNumericTextBoxVisualization alphanumericTextBoxVisualization)
            {

                var buttonBounds = ((SpinButtonItem)alphanumericTextBoxVisualization.SpinButton).Rect.ToRect();
                var parentBounds = ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;

                buttonBounds.X += parentBounds.X;
                // This must run before the next line halves the height. With a spin rect of (100,
                // 20, 16, 20) under an ancestor at (300, 400), Y becomes 20 + 400 + 10 = 430 and
                // the result is (400, 430, 16, 10).
                buttonBounds.Y += parentBounds.Y + buttonBounds.Height / 2;
                buttonBounds.Height = buttonBounds.Height / 2;

                return buttonBounds;
            }

            return Rect.Empty;
        }
    }
}
