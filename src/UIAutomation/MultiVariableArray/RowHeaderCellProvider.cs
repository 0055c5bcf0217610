/*
 * Exposes a row's header cell to UI Automation under the name "Header". It is placed before the
 * row's value cells: its next sibling is cell 0, and that cell's previous sibling points back
 * here.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class RowHeaderCellProvider : BaseProvider
    {
        public RowHeaderCellProvider(RowProvider parentProvider)
        {
            this.ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public override string Name
        {
            get { return "Header"; }
        }

        private RowProvider ParentProvider { get; }

        private Row Row
        {
            get
            {
                return ParentProvider.Row;
            }
        }

        public Rect GetBounds()
        {
            // Example: row bounds X = 10 with header Left = 0 and Width = 40 give X = 10 and width
            // 40. Unlike value cells, no horizontal scroll offset is subtracted.
            var parentBounds = ParentProvider.GetBounds();
            parentBounds.X += Row.Header.Left;
            parentBounds.Width = Row.Header.Width;
            return parentBounds;
        }

        public override IRawElementProviderFragment GetNextSibling()
        {
            var cellProviders = this.ParentProvider.CellBaseProvider;
            // A row with a null or empty cell array has no sibling after the header.
            if (cellProviders != null && cellProviders.Length > 0)
            {
                return cellProviders[0];
            }

            return null;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }
    }
}
