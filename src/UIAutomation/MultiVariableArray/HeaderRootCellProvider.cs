/*
 * Represents the top-left header cell of the grid as the first child of the column header band,
 * with the first column provider as its next sibling.
 */
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Instruments.MultiVariableArray;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class HeaderRootCellProvider : BaseProvider
    {
        public override Rect BoundingRectangle => GetBounds();
        public override string Name => "HeaderRootCell";
        private HeaderRootCell HeaderRootCell => Instrument.VariableRowArray.Header.RootCell;
        private VariableArrayInstrument Instrument => ParentProvider.Instrument;
        private ColumnCollectionProvider ParentProvider { get; }

        public HeaderRootCellProvider(ColumnCollectionProvider parentProvider)
        {
            ParentProvider = parentProvider;
        }

        public override IRawElementProviderFragment? GetNextSibling()
        {
            ColumnBaseProvider[]? columnBaseProvider = ParentProvider.ColumnBaseProvider;

            if (columnBaseProvider is not null && columnBaseProvider.Length > 0)
            {
                return ParentProvider.ColumnBaseProvider[0];
            }

            return null;
        }

        public override IRawElementProviderFragment? GetParent() => ParentProvider;

        internal Rect GetBounds()
        {
            // Starts from the grid's screen rectangle, so the top edge stays at the grid top; only
            // X, width and height come from the cell and the instrument. Example: a grid at (100,
            // 200) with cell Left 5, Width 40 and a header height of 20 gives (105, 200, 40, 20).
            Rect bounds = ParentProvider.ParentProvider.BoundingRectangle;
            bounds.X += HeaderRootCell.Left;
            bounds.Width = HeaderRootCell.Width;
            bounds.Height = Instrument.ColumnHeaderHeight;
            return bounds;
        }
    }
}
