/*
 * Exposes one column header of the variable array to UI Automation. Its name is the column's
 * description and its AutomationId is "Column Header" plus the index. The column is looked up in
 * the instrument's column list on each access. Siblings come from the collection provider's array,
 * with the header root cell placed before column 0.
 */
using Behaviors;
using torneTec.Visualization.Instruments.MultiVariableArray;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class ColumnBaseProvider : BaseProvider
    {
        public ColumnBaseProvider(ColumnCollectionProvider parentProvider, int index)
        {
            this.ParentProvider = parentProvider;
            this.index = index;
        }

        public override string AutomationId
        {
            get
            {
                return "Column Header " + index.ToString();
            }
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public ColumnBase ColumnBase
        {
            get { return Instrument.VariableRowArray.Columns[index]; }
        }

        public override string Name
        {
            get { return ColumnBase.Description; }
        }

        private VariableArrayInstrument Instrument
        {
            get { return ParentProvider.Instrument; }
        }

        private readonly int index;

        private ColumnCollectionProvider ParentProvider { get; }

        public Rect GetBounds()
        {
            // Starts from the bounding rectangle of the collection provider's parent, so Y stays
            // at that rectangle's top.
            var rect = ParentProvider.ParentProvider.BoundingRectangle;
            // Column headers are drawn shifted left by the horizontal scroll offset.
            rect.X += ColumnBase.Left - Instrument.VariableRowArray.HorizontalScrollValue;
            // Example: parent X = 0, column Left = 120, Width = 80 and scroll value 40 give a
            // header at X = 80 that is 80 wide and ColumnHeaderHeight tall.
            rect.Width = ColumnBase.Width;
            rect.Height = Instrument.ColumnHeaderHeight;
            return rect;
        }

        public override IRawElementProviderFragment GetNextSibling()
        {
            // The last column has no next sibling.
            if (index < ParentProvider.ColumnBaseProvider.Length - 1)
            {
                return ParentProvider.ColumnBaseProvider[index + 1];
            }

            return null;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        public override IRawElementProviderFragment GetPreviousSibling()
        {
            if (index == 0)
            {
                return ParentProvider.HeaderRootCellProvider;
            }
            else if (index > 0)
            {
                return ParentProvider.ColumnBaseProvider[index - 1];
            }

            return null;
        }
    }
}
