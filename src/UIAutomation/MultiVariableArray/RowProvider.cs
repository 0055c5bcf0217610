/*
 * Exposes one grid row to UI Automation. Its first child is the row header cell, followed by one
 * provider per cell chosen by cell type, and its siblings are the neighbouring rows, found by
 * index in the parent's row array. The row also acts as a read-only value provider whose text
 * comes from the row's variable manager. Row and Instrument are looked up through the parent chain
 * on every access, so the provider holds only its index and reflects whatever row is currently at
 * that position.
 */
using System.Windows.Automation.Provider;
using System.Windows;
using System.Drawing;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class RowProvider : BaseProvider, IValueProvider
    {
        /// <summary>
        /// Position of this row in the instrument's row collection, used for the name, for the Row
        /// lookup and for sibling navigation.
        /// </summary>
        private readonly int index;
        public override Rect BoundingRectangle => GetBounds();
#pragma warning disable CA1721 // Das Eigenschaftenmember „IsReadOnly“ entspricht der Namenskonvention, kollidiert jedoch mit IsReadOnly(), einem Enumerableelement einer Basisschnittstelle oder Basisklasse.
        public bool IsReadOnly => true;
#pragma warning restore CA1721 // Das Eigenschaftenmember „IsReadOnly“ entspricht der Namenskonvention, kollidiert jedoch mit IsReadOnly(), einem Enumerableelement einer Basisschnittstelle oder Basisklasse.
        public override string Name => $"Row {index}";
        public string Value
        {
            get
            {
                // Text is available only for a VariableRow whose manager implements
                // IValueAccessAsString; any other row reports an empty string.
                if (Row is VariableRow row && row.VariableManager is IValueAccessAsString texttAccesible)
                {
                    return texttAccesible.Value;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Builds a new provider array on every read and maps each cell by its runtime type. The
        /// first matching test wins, so an earlier type takes precedence if one cell type derives
        /// from another. A cell that matches none of the tests leaves its slot null, and the
        /// property returns null when the row has no cells.
        /// </summary>
        internal CellBaseProvider[] CellBaseProvider
        {
            get
            {
                CellCollection? cells = Row.Cells;
                if (cells is not null && cells.Count > 0)
                {
                    CellBaseProvider[] cellProviders = new CellBaseProvider[cells.Count];
                    for (int i = 0; i < cellProviders.Length; i++)
                    {
                        if (cells[i] is OnOffButtonValueCell)
                        {
                            cellProviders[i] = new OnOffButtonValueCellProvider(this, i);
                        }
                        else if (cells[i] is PushButtonValueCell)
                        {
                            cellProviders[i] = new PushButtonValueCellProvider(this, i);
                        }
                        else if (cells[i] is CheckButtonValueCell)
                        {
                            cellProviders[i] = new CheckButtonValueCellProvider(this, i);
                        }
                        else if (cells[i] is LedValueCell)
                        {
                            cellProviders[i] = new LedValueCellProvider(this, i);
                        }
                        else if (cells[i] is SliderValueCell)
                        {
                            cellProviders[i] = new SliderValueCellProvider(this, i);
                        }
                        else if (cells[i] is BarValueCell)
                        {
                            cellProviders[i] = new BarValueCellProvider(this, i);
                        }
                        else if (cells[i] is DisplayValueCell)
                        {
                            cellProviders[i] = new DisplayValueCellProvider(this, i);
                        }
                        else if (cells[i] is BitfieldValueCell)
                        {
                            cellProviders[i] = new BitfieldValueCellProvider(this, i);
                        }
                        else if (cells[i] is AlphanumericValueCell)
                        {
                            cellProviders[i] = new AlphanumericValueCellProvider(this, i);
                        }
                        else if (cells[i] is IndicatorCell)
                        {
                            cellProviders[i] = new IndicatorCellProvider(this, i);
                        }
                        else if (cells[i] is RangeCheckCell)
                        {
                            cellProviders[i] = new RangeCheckCellProvider(this, i);
                        }
                        else if (cells[i] is MinMaxCell)
                        {
                            cellProviders[i] = new MinMaxCellProvider(this, i);
                        }
                        else if (cells[i] is LabelCell)
                        {
                            cellProviders[i] = new LabelCellProvider(this, i);
                        }
                    }

                    return cellProviders;
                }

                return null;
            }
        }

        internal VariableArrayInstrument Instrument => ParentProvider.Instrument;
        internal VariableRowCollectionProvider ParentProvider { get; }
        internal Row Row => Instrument.Rows[index];
        internal RowHeaderCellProvider RowHeaderCellProvider { get; }

        public RowProvider(VariableRowCollectionProvider parentProvider, int index)
        {
            ParentProvider = parentProvider;
            this.index = index;

            // Created once per row provider, unlike the cell providers, so the first child is the
            // same object on every call.
            RowHeaderCellProvider = new RowHeaderCellProvider(this);
        }

        public Rect GetBounds()
        {
            // Row bounds are in scrolled array coordinates; the row is drawn with the scroll
            // offset removed.
            Rectangle rowBounds = Instrument.VariableRowArray.RemoveScrollOffset(Row.Bounds);
            Rectangle headerBounds = Row.Header.Bounds;

            // Screen rectangle of the grid, used as the offset for the row's array coordinates.
            Rect parentBounds = ParentProvider.ParentProvider.BoundingRectangle;

            // The row spans its header plus its cells: X comes from the header, Y from the
            // scroll-adjusted row, and the width adds both. Example: a grid at (100, 200) with
            // header X 0, width 30 and a row at Y 50 with width 300 and height 20 gives (100, 250,
            // 330, 20).
            return new Rect(headerBounds.X + parentBounds.X, rowBounds.Y + parentBounds.Y, rowBounds.Width + headerBounds.Width, rowBounds.Height);

        }
        public override IRawElementProviderFragment? GetFirstChild() => RowHeaderCellProvider;

        public override IRawElementProviderFragment? GetLastChild() => CellBaseProvider?[^1];

        public override IRawElementProviderFragment? GetNextSibling()
        {
            // With three rows, index 2 fails this test and returns null, which ends the sibling
            // chain.
            if (index < ParentProvider.RowProvider.Length - 1)
            {
                return ParentProvider.RowProvider[index + 1];
            }
            return null;
        }

        public override IRawElementProviderFragment? GetParent() => ParentProvider;

        public override object? GetPatternProvider(int patternId)
        {
            // For this pattern id the row returns itself, exposing IsReadOnly and Value; every
            // other id is left to the base provider.
            if (patternId == 10002)
            {
                return this;
            }

            return base.GetPatternProvider(patternId);
        }

        public override IRawElementProviderFragment? GetPreviousSibling()
        {
            // Index 0 has no previous sibling; the row header cell and the cells are this row's
            // children, not its siblings.
            if (index > 0)
            {
                return ParentProvider.RowProvider[index - 1];
            }
            return null;
        }

        public void SetValue(string value)
        {
        }
    }
}
