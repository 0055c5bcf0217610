/*
 * Common base for every value cell provider in a row. It stores the row provider, the cell's index
 * and a fixed name, and derives bounds, the cell lookup and sibling navigation from them. The cell
 * is looked up in the row by index on each access rather than held. Siblings come from the row
 * provider's CellBaseProvider array, with the row header provider placed before the first cell.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using System;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public abstract class CellBaseProvider : BaseProvider
    {
        protected CellBaseProvider(RowProvider parentProvider, int index, string name)
        {
            this.ParentProvider = parentProvider;
            Index = index;
            this.Name = name;
        }

        public override string AutomationId
        {
            // Example: index 2 gives "Cell 2".
            get { return "Cell " + this.Index.ToString(); }
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public override string Name { get; }

        internal CellBase Cell
        {
            get { return Row.Cells[Index]; }
        }

        internal VariableArrayInstrument Instrument
        {
            get { return ParentProvider.Instrument; }
        }

        internal RowProvider ParentProvider { get; }

        internal Row Row
        {
            get { return ParentProvider.Row; }
        }

        private int Index { get; }

        public override IRawElementProviderFragment GetNextSibling()
        {
            var index = this.Index;
            if (index < ParentProvider.CellBaseProvider.Length - 1)
            {
                return this.ParentProvider.CellBaseProvider[index + 1];
            }

            return null;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return this.ParentProvider;
        }

        public override IRawElementProviderFragment GetPreviousSibling()
        {
            // Index 0 links back to the row header, which matches
            // RowHeaderCellProvider.GetNextSibling; a negative index yields null.
            var index = Index;
            if (index == 0)
            {
                return this.ParentProvider.RowHeaderCellProvider;
            }

            if (index > 0)
            {
                return this.ParentProvider.CellBaseProvider[index - 1];
            }

            return null;
        }

        internal Rect GetBounds()
        {
            var parentBounds = this.ParentProvider.GetBounds();
            // Cells are drawn shifted left by the horizontal scroll offset.
            parentBounds.X += Cell.Left - Instrument.VariableRowArray.HorizontalScrollValue;
            // Example: row bounds X = 10, cell Left = 200 and scroll value 150 give X = 60. Y and
            // height stay those of the row, and the width becomes the cell's.
            parentBounds.Width = Cell.Width;
            return parentBounds;
        }
    }
}
