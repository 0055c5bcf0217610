/*
 * Exposes the text area of an alphanumeric cell to UI Automation as the cell's first child. Its
 * bounds are the renderer's Position offset by an ancestor's origin, then narrowed using the
 * bounds of the spin or drop-down button providers. While the renderer is editing, it exposes the
 * editing control provider as its only child. Its next sibling depends on the renderer type.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;
using torneTec.Visualization.Instruments.VariableVisualization;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class SimpleTextBoxVisualizationProvider : BaseProvider
    {
        public SimpleTextBoxVisualizationProvider(AlphanumericValueCellProvider parentProvider)
        {
            ParentProvider = parentProvider;
            // Created once and returned only while editing, so repeated navigation gives back the
            // same instance.
            EditingControlProvider = new EditingControlProvider(this);
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public override string Name
        {
            get { return "TextBox"; }
        }

        internal AlphanumericValueCellProvider ParentProvider { get; }

        private IVariableVisualization2 CurrentControlRenderer
        {
            get
            {
                return ParentProvider.CurrentControlRenderer;
            }
        }

        private EditingControlProvider EditingControlProvider { get; }

        public override IRawElementProviderFragment GetFirstChild()
        {
            // CurrentControlRenderer is dereferenced directly, so the cell must have a renderer
            // whenever children are queried.
            if (CurrentControlRenderer.IsEditing)
            {
                return EditingControlProvider;
            }

            return null;
        }

        public override IRawElementProviderFragment GetLastChild()
        {
            if (CurrentControlRenderer.IsEditing)
            {
                return EditingControlProvider;
            }

            return null;
        }

        public override IRawElementProviderFragment GetNextSibling()
        {
            if (CurrentControlRenderer is AlphaNumericTextBoxVisualization)
            {
                return ParentProvider.UpButtonProvider;
            }

            if (CurrentControlRenderer is ComboBoxVisualization)
            {
                return ParentProvider.DropDownButtonProvider;
            }

            // Other renderers have no buttons, so the text box is then the cell's only child.
            return null;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        private Rect GetBounds()
        {
            var cellBounds = ((IVariableVisualization)CurrentControlRenderer).Position.ToRect();
            var bounds = ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;
            cellBounds.X += bounds.X;
            cellBounds.Y += bounds.Y;

            if(CurrentControlRenderer is ComboBoxVisualization)
            {
                // Example: an arrow width of 16 gives a drop-down 14 wide, so 16 - 2 - 2 = 12 is
                // subtracted here.
                cellBounds.Width -= (ParentProvider.DropDownButtonProvider.GetBounds().Width - 2);
            }

            if(CurrentControlRenderer is AlphaNumericTextBoxVisualization)
            {
                // The up and down buttons share the spin rectangle's width, so subtracting the up
                // button's width also clears the down button.
                cellBounds.Width -= ParentProvider.UpButtonProvider.GetBounds().Width;
            }

            return cellBounds;
        }
    }
}
