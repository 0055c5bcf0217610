/*
 * Exposes the grid's column header band as a UI Automation fragment. Its children are the header
 * root cell followed by one provider per column, and its next sibling is the row collection under
 * the same grid provider. Column providers are not cached: each read of ColumnBaseProvider builds
 * a new array sized from the instrument's current column count, so the tree follows changes to the
 * columns. The band's rectangle is the union of the root cell's rectangle and every column
 * rectangle.
 */
using System.Linq;
using System.Windows.Automation.Provider;
using System.Windows;
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Instruments.MultiVariableArray;
using System.Windows.Automation;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class ColumnCollectionProvider : BaseProvider
    {
        public override Rect BoundingRectangle => GetBounds();
        public override string Name => "Column Header Collection";
        public VariableRowArrayProvider ParentProvider { get; }
        /// <summary>
        /// Returns null rather than an empty array when the column collection is missing or empty.
        /// Each new provider stores only this parent and its column index.
        /// </summary>
        internal ColumnBaseProvider[] ColumnBaseProvider
        {
            get
            {
                ColumnCollection? columnCollection = Instrument.VariableRowArray.Columns;
                if (columnCollection is not null && columnCollection.Count > 0)
                {
                    ColumnBaseProvider[] columnBaseProviders = new ColumnBaseProvider[columnCollection.Count];
                    for (int i = 0; i < columnBaseProviders.Length; i++)
                    {
                        columnBaseProviders[i] = new ColumnBaseProvider(this, i);
                    }
                    return columnBaseProviders;
                }
                return null;
            }
        }
        internal HeaderRootCellProvider HeaderRootCellProvider { get; }
        internal VariableArrayInstrument Instrument => ParentProvider.Instrument;
        public ColumnCollectionProvider(VariableRowArrayProvider parentProvider)
        {
            ParentProvider = parentProvider;
            HeaderRootCellProvider = new HeaderRootCellProvider(this);
        }
        public Rect GetBounds()
        {
            Rect bounds = HeaderRootCellProvider.GetBounds();
            // Read once into a local, because each access to the property allocates a fresh set of
            // providers.
            ColumnBaseProvider[]? columnBaseProvider = ColumnBaseProvider;
            if (columnBaseProvider is not null && columnBaseProvider.Length > 0)
            {
                foreach (ColumnBaseProvider provider in columnBaseProvider)
                {
                    bounds.Union(provider.GetBounds());
                }
            }
            return bounds;
        }
        public override IRawElementProviderFragment? GetFirstChild() => HeaderRootCellProvider;
        public override IRawElementProviderFragment? GetLastChild() => ColumnBaseProvider?[^1];
        public override IRawElementProviderFragment? GetNextSibling() => ParentProvider.VariableRowCollectionProvider;
        public override IRawElementProviderFragment? GetParent() => ParentProvider;
    }
}
