/*
 * Represents the grid's rows as one automation element: the last child of the grid provider and
 * the next sibling of the column header band. Its children are row providers built afresh on each
 * read of RowProvider from the instrument's current row count. First and last child therefore
 * reflect the rows at call time and are null when there are none.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using System.Linq;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class VariableRowCollectionProvider : BaseProvider
    {
        public override Rect BoundingRectangle => GetBounds();
        public override string Name => "Row Collection";
        internal VariableArrayInstrument Instrument => ParentProvider.Instrument;
        internal VariableRowArrayProvider ParentProvider { get; }
        internal RowProvider[] RowProvider
        {
            get
            {
                VariableRowCollection? rowCollection = Instrument.Rows;
                if (rowCollection is not null && rowCollection.Count > 0)
                {
                    RowProvider[] rowBaseProviders = new RowProvider[rowCollection.Count];
                    for (int i = 0; i < rowBaseProviders.Length; i++)
                    {
                        rowBaseProviders[i] = new RowProvider(this, i);
                    }
                    return rowBaseProviders;
                }
                return null;
            }
        }


        public VariableRowCollectionProvider(VariableRowArrayProvider parentProvider)
        {
            ParentProvider = parentProvider;
        }

        public override IRawElementProviderFragment? GetFirstChild() => RowProvider?[0];

        public override IRawElementProviderFragment? GetLastChild() => RowProvider?[^1];

        public override IRawElementProviderFragment? GetParent() => ParentProvider;

        public override IRawElementProviderFragment? GetPreviousSibling() => ParentProvider.ColumnCollectionProvider;

        /// <summary>
        /// Unions every row rectangle, starting from the first row; with no rows it returns
        /// Rect.Empty. Each read of RowProvider here builds a new array of providers.
        /// </summary>
        private Rect GetBounds()
        {
            Rect rect = Rect.Empty;
            if (RowProvider is not null && RowProvider.Length > 0)
            {
                Rect firstRect = RowProvider[0].GetBounds();
                for (int i = 1; i < RowProvider.Length; i++)
                {
                    firstRect.Union(RowProvider[i].GetBounds());
                }
                return firstRect;
            }
            return rect;
        }
    }
}
