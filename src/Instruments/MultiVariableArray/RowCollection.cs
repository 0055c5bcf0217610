/*
 * Holds the ordered rows of a multi-variable array and keeps row layout, scrolling, selection, the
 * navigator tree and the owner's modified flag in step with each change to that order. Most
 * mutations end in RepositionRows, which stacks rows top to bottom from the array's content top
 * and then adjusts the scroll area. RowCountChanged also reports changed content and invalidates.
 * The collection subscribes to the owner's font-change event when built or deserialized,
 * re-optimizes all row heights when fonts change, and unsubscribes on dispose. A small wrapper
 * class at the end exposes one row's colours to a property grid.
 */
using torneTec.Visualization.Instruments.MultiVariableArray.Navigator;
using torneTec.Visualization.Navigator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using HelpId = torneTec.Visualization.HelpIDAttribute;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Only the row list is written to the serialization stream; navigator infos are rebuilt in
    /// both constructors instead of being stored.
    /// </summary>
    [Serializable()]
    public class RowCollection : MvaElement, IList<Row>, IClipRegionProvider, INotifyPropertyChanged, PropertyGrid.ISelectionChangedCallback, INavigatorInfosAccess
    {

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Construction

        /// <summary>
        /// The row list must exist before anything else runs. InitRowCollection hooks the font
        /// event, and the navigator infos wrapper is built last because it receives this
        /// collection.
        /// </summary>
        public RowCollection(MultiVarArray owner) : base(owner)
        {
            rows = new List<Row>();
            InitRowCollection();
            rowNavigatorInfos = new RowNavigatorInfos(this);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Restores the rows saved under "Rows" but does not hook the font event; that happens
        /// later in OnDeserialization.
        /// </summary>
        protected RowCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            rows = info.GetValue<List<Row>>("Rows");
            rowNavigatorInfos = new RowNavigatorInfos(this);
        }

        #endregion

        #region Properties

        public int Count => rows.Count;

        [Browsable(false)]
        public int DefaultHeight => 40;

        [Browsable(false)]
        public bool IsReadOnly => false;

        INavigatorInfos INavigatorInfosAccess.NavigatorInfos => rowNavigatorInfos;

        /// <summary>
        /// Scans in list order and returns null when no row is selected.
        /// </summary>
        internal Row FirstSelectedRow => rows.FirstOrDefault(row => row.IsSelected);

        /// <summary>
        /// Returns a row only when exactly one is selected: with rows 2 and 5 selected, the second
        /// hit resets the result to null and stops the loop; with none selected it also stays null.
        /// </summary>
        internal Row SingleSelectedRow
        {
            get
            {
                Row result = null;
                foreach (Row row in rows.Where(row => row.IsSelected))
                {
                    if (result != null)
                    {
                        result = null;
                        break;
                    }
                    result = row;
                }
                return result;
            }
        }

        /// <summary>
        /// Holds -1 outside a sort; the sort methods set it only for the duration of List.Sort.
        /// </summary>
        protected internal int ColumnIndexForSorting => columnIndexForSorting;

        /// <summary>
        /// The setter replaces the entry directly, without repositioning, navigator callbacks or
        /// setting the modified flag.
        /// </summary>
        public Row this[int index]
        {
            get { return rows[index]; }
            set { rows[index] = value; }
        }


        #endregion

        #region Public members

        /// <summary>
        /// Null is ignored. The height is optimized before RowCountChanged so that repositioning
        /// and the scroll area already use the new row's height.
        /// </summary>
        public void Add(Row item)
        {
            if (item != null)
            {
                rows.Add(item);
                item.OptimizeRowHeight();
                RowCountChanged();
                FirePropertyChanged();
                rowNavigatorInfos.NavigatorInfosCallback?.OnChildAdded(((INavigatorInfoAccess)item).NavigatorInfo);
                SetModified();
            }
        }

        /// <summary>
        /// Creates, appends and returns a new row while the array is update-locked. The new row is
        /// selected when any row, counting itself, is already selected, so it joins an existing
        /// selection.
        /// </summary>
        public Row Add()
        {
            using (var updateLock = new UpdateLock(VariableArray))
            {
                Row result = CreateRow();
                Add(result);
                result.OptimizeRowHeight();
                if (rows.Any(row => row.IsSelected))
                    result.Select();
                FirePropertyChanged();
                SetModified();
                return result;
            }
        }

        /// <summary>
        /// Each row is disposed before the list is emptied. The navigator gets one
        /// collection-changed notification rather than one removal per child.
        /// </summary>
        public void Clear()
        {
            foreach (Row row in rows)
            {
                row.Dispose();
            }
            rows.Clear();
            RowCountChanged();
            FirePropertyChanged();
            rowNavigatorInfos?.NavigatorInfosCallback?.OnCollectionChanged();
            SetModified();
        }

        public bool Contains(Row item)
        {
            return rows.Contains(item);
        }

        public void CopyTo(Row[] array, int arrayIndex)
        {
            rows.CopyTo(array, arrayIndex);
            RowCountChanged();
        }

        /// <summary>
        /// Passing null, or a row that is not in the list, deselects every row.
        /// </summary>
        public void DeselectAllOtherRows(Row noDeselection)
        {
            foreach (Row row in rows.Where(curRow => curRow != noDeselection))
                row.Deselect();
        }

        /// <summary>
        /// Draws only the inclusive index range reported as visible by the owner, so rows scrolled
        /// out of view cost nothing.
        /// </summary>
        public override void Draw(PaintEventArgs e)
        {
            int firstVisibleRow, lastVisibleRow;
            VariableArray.GetIndicesOfFirstAndLastVisibleRow(out firstVisibleRow, out lastVisibleRow);
            for (int rowIndex = firstVisibleRow; rowIndex <= lastVisibleRow; rowIndex++)
                rows[rowIndex].Draw(e);
        }

        /// <summary>
        /// Uses the same visible-row range as Draw, so only on-screen rows take part in clipping.
        /// </summary>
        public void ExcludeClipRegion(Graphics g)
        {
            int firstVisibleRow, lastVisibleRow;
            VariableArray.GetIndicesOfFirstAndLastVisibleRow(out firstVisibleRow, out lastVisibleRow);
            for (int rowIndex = firstVisibleRow; rowIndex <= lastVisibleRow; rowIndex++)
                rows[rowIndex].ExcludeClipRegion(g);
        }

        public IEnumerator<Row> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        /// <summary>
        /// A version number of 1 is written next to the rows; the deserialization constructor reads
        /// only "Rows".
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("RowCollectionVersion", 1);
            info.AddValue("Rows", rows);
        }

        public int IndexOf(Row item)
        {
            return rows.IndexOf(item);
        }

        /// <summary>
        /// Follows List.Insert rules, so index may equal Count to append. Only the scroll area is
        /// adjusted here; rows are not restacked, and InsertBefore calls RepositionRows afterwards.
        /// </summary>
        public void Insert(int index, Row item)
        {
            if (item != null)
            {
                rows.Insert(index, item);
                FirePropertyChanged();
                SetModified();
                item.OptimizeRowHeight();
                VariableArray.AdjustScrollArea();
                rowNavigatorInfos.NavigatorInfosCallback?.OnChildAdded(((INavigatorInfoAccess)item).NavigatorInfo);
            }
        }

        /// <summary>
        /// Inserts at index + 1: index -1 puts the row first and Count - 1 appends it.
        /// </summary>
        public void InsertAfter(int index, Row item)
        {
            if (item != null)
            {
                rows.Insert(index+1, item);
                FirePropertyChanged();
                SetModified();
                item.OptimizeRowHeight();
                VariableArray.AdjustScrollArea();
                rowNavigatorInfos.NavigatorInfosCallback?.OnChildAdded(((INavigatorInfoAccess)item).NavigatorInfo);
            }
        }

        /// <summary>
        /// Falls back to Add when the list is empty. Otherwise a row that is not found gives
        /// IndexOf -1, and Insert then throws ArgumentOutOfRangeException.
        /// </summary>
        public Row InsertBefore(Row rowToInsertBefore)
        {
            Row result;
            if (Count > 0)
            {
                int indexOfReferencedRow = IndexOf(rowToInsertBefore);
                result = CreateRow();
                Insert(indexOfReferencedRow, result);
                result.OptimizeRowHeight();
                RepositionRows();
                FirePropertyChanged();
            }
            else
                result = Add();
            return result;
        }

        /// <summary>
        /// The last row cannot move down. With 3 rows, index 2 fails the check because 2 &gt;= 3 -
        /// 1.
        /// </summary>
        public void MoveDown(int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= rows.Count - 1)
                return;
            ExchangeRows(itemIndex, itemIndex + 1);
            OnOrderChanged();
        }

        /// <summary>
        /// Swaps the two rows instead of shifting the rows between them. For A B C D, MoveTo(0, 2)
        /// gives C B A D.
        /// </summary>
        public void MoveTo(int itemIndex, int newItemIndex)
        {
            if (itemIndex < 0 || itemIndex >= rows.Count || newItemIndex < 0 || newItemIndex >= rows.Count)
                return;
            
            this.ExchangeRows(itemIndex, newItemIndex);
            this.OnOrderChanged();
        }

        /// <summary>
        /// The first row cannot move up, and indices at or past Count are ignored.
        /// </summary>
        public void MoveUp(int itemIndex)
        {
            if (itemIndex <= 0 || itemIndex >= rows.Count)
                return;
            ExchangeRows(itemIndex, itemIndex - 1);
            OnOrderChanged();

        }

        /// <summary>
        /// Hooks the font event once the base object is fully restored, which the deserialization
        /// constructor leaves out.
        /// </summary>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            InitRowCollection();
        }

        /// <summary>
        /// The navigator info is read before Remove(Row), because that call disposes the row.
        /// </summary>
        public virtual void Remove(int index)
        {
            if (index < 0 || index >= rows.Count)
                throw new IndexOutOfRangeException();
            var navigatorInfo = ((INavigatorInfoAccess)rows[index]).NavigatorInfo;
            Remove(rows[index]);
            rowNavigatorInfos.NavigatorInfosCallback?.OnChildRemoved(navigatorInfo);
            SetModified();
        }

        /// <summary>
        /// Clears the owner's focus first and unhooks the height handler. The item is disposed
        /// whatever rows.Remove returns, and the navigator is told of the removal in both cases.
        /// </summary>
        public virtual bool Remove(Row item)
        {
            bool result = false;
            if (item != null)
            {
                VariableArray.FocusedElement = null;
                item.HeightChanged -= RowHeightChanged;
                result = rows.Remove(item);
                item.Dispose();
                RowCountChanged();
                VariableArray.SelectedRowChangedInternal();
                rowNavigatorInfos.NavigatorInfosCallback?.OnChildRemoved(((INavigatorInfoAccess)item).NavigatorInfo);
                SetModified();
                FirePropertyChanged();
            }
            return result;
        }

        /// <summary>
        /// Delegates to Remove(Row), not Remove(int), after checking the bounds.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= rows.Count)
                throw new IndexOutOfRangeException();

            Row rowToRemove = rows[index];
            Remove(rowToRemove);
        }

        /// <summary>
        /// Eventhandler getting called if a row changes its height
        /// </summary>
        /// <param name="sender">The row</param>
        /// <param name="e">Ignored</param>
        public void RowHeightChanged(object sender, EventArgs e)
        {
            // Restacks every row from the top and adjusts the scroll area, so the rows below the
            // changed one move with it.
            RepositionRows(true);
        }

        /// <summary>
        /// Replaces the current selection with the given indices. When a column is focused (index
        /// not -1), the cell in that column of each selected row is focused too, and the view then
        /// scrolls to the focused cell.
        /// </summary>
        public void SelectionChanged(int[] indices)
        {
            DeselectAllRows();
            int focusedColIndex = VariableArray.GetIndexOfFocusedCol();
            foreach (int curIndex in indices)
            {
                this[curIndex].SelectMulti();
                if (focusedColIndex != -1)
                    this[curIndex][focusedColIndex].IsFocused = true;
            }
            VariableArray.ScrollToFocusedCell();
        }

        #endregion

        #region Explicit interface implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Factory used by Add() and InsertBefore; overriding it changes the kind of row they
        /// create.
        /// </summary>
        internal virtual Row CreateRow()
        {
            return new Row(VariableArray, this);
        }

        internal void DeselectAllRows()
        {
            foreach (Row row in rows)
            {
                row.Deselect();
            }
        }

        /// <summary>
        /// Has no bounds check; MoveUp, MoveDown and MoveTo validate the indices first. Rows are
        /// restacked after the swap so their Top values follow the new order.
        /// </summary>
        internal void ExchangeRows(int a, int b)
        {
            Row rowA = rows[a];
            Row rowB = rows[b];
            rows[a] = rowB;
            rows[b] = rowA;
            RepositionRows(true);
            OnOrderChanged();
        }

        /// <summary>
        /// Always names "Count", even when only the order changed.
        /// </summary>
        internal void FirePropertyChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }

        /// <summary>
        /// Returns null for the first row and for a row not in the list, since IndexOf gives -1.
        /// </summary>
        internal Row GetRowAbove(Row sender)
        {
            int index = rows.IndexOf(sender);
            Row result = null;
            if (index > 0)
                result = rows[index - 1];
            return result;
        }

        internal void OnOrderChanged()
        {
            rowNavigatorInfos.NavigatorInfosCallback?.OnCollectionChanged();
            SetModified();
        }

        /// <summary>
        /// A changed Top resizes the row above to fill the gap. For a previous top of 100 and a new
        /// top of 130, the previous height becomes 30; a negative gap is clamped to 0. For the
        /// first row, the column header height is set to the new Top instead.
        /// </summary>
        internal void OnRowTopChanged(Row sender)
        {
            int indexOfSender = rows.IndexOf(sender);
            if (indexOfSender > 0)
            {
                int distToPrevRow = sender.Top - rows[indexOfSender-1].Top;
                rows[indexOfSender - 1].Height = Math.Max(distToPrevRow, 0);
                RepositionRows();
            }
            else
            {
                VariableArray.Header.ColumnHeader.Height = sender.Top;
            }
        }

        /// <summary>
        /// Does nothing while the owner is update-locked. With ContentBoundsTop 20 and heights 40
        /// and 30, the rows get tops 20 and 60.
        /// </summary>
        internal void RepositionRows(bool adjustScrollArea = true)
        {
            if (VariableArray.UpdateLocked)
                return;
            int curTop = VariableArray.ContentBoundsTop;
            for (int index = 0; index < Count; index++)
            {
                rows[index].Top = curTop;
                curTop = rows[index].Bottom;
            }
            VariableArray.Invalidate();
            if (adjustScrollArea)
                VariableArray.AdjustScrollArea();
        }

        /// <summary>
        /// Sets only the selection flag on each row, inside an update lock.
        /// </summary>
        internal void SelectAllRows()
        {
            using (var updateLock = new UpdateLock(VariableArray))
            {
                foreach (Row row in rows)
                {
                    row.SetSelectionFlagOnly();
                }
            }
        }

        /// <summary>
        /// Relies on the rows' default comparison during List.Sort. A negative column index leaves
        /// the order unchanged.
        /// </summary>
        internal void SortByColumnAscending(int colIndex)
        {
            if (colIndex < 0)
                return;
            columnIndexForSorting = colIndex;
            rows.Sort();
            this.RepositionRows();
            columnIndexForSorting = -1;
            FirePropertyChanged();
            OnOrderChanged();
        }

        /// <summary>
        /// Sorts ascending and then reverses, so rows with equal keys also end up in reverse order.
        /// </summary>
        internal void SortByColumnDescending(int colIndex)
        {
            if (colIndex < 0)
                return;
            columnIndexForSorting = colIndex;
            rows.Sort();
            rows.Reverse();
            RepositionRows();
            columnIndexForSorting = -1;
            FirePropertyChanged();
            OnOrderChanged();
        }

        #endregion

        #region Protected internal members

        /// <summary>
        /// Handler hooked in InitRowCollection and unhooked in Dispose.
        /// </summary>
        protected internal void FontProvider_FontChangedCompleted(object sender, EventArgs e)
        {
            OptimizeRowHeight();
        }

        /// <summary>
        /// Re-measures every row under an update lock before restacking.
        /// </summary>
        protected internal void OptimizeRowHeight()
        {
            using (var updateLock = new UpdateLock(VariableArray))
            {
                foreach (Row row in this)
                {
                    row.OptimizeRowHeight();
                }
                RepositionRows();
            }
        }

        #endregion

        #region Private members

        #region Protected/private

        /// <summary>
        /// Unhooks the font event and disposes the rows whatever the disposing flag says.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            VariableArray.FontProvider.FontChangedCompleted -= FontProvider_FontChangedCompleted;
            foreach (Row row in rows)
            {
                row.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private

        private void InitRowCollection()
        {
            VariableArray.FontProvider.FontChangedCompleted += FontProvider_FontChangedCompleted;
        }

        /// <summary>
        /// Shared follow-up for count changes: restacks, adjusts scrolling, reports changed content
        /// and repaints.
        /// </summary>
        private void RowCountChanged()
        {
            RepositionRows();
            VariableArray.AdjustScrollArea();
            VariableArray.OnContentChanged();
            VariableArray.Invalidate();
        }

        /// <summary>
        /// The null check covers calls made while the owner is unavailable.
        /// </summary>
        private void SetModified()
        {
            VariableArray?.SetModified();
        }

        #endregion

        #endregion

        #region Fields

        private int columnIndexForSorting = -1;
        private readonly RowNavigatorInfos rowNavigatorInfos;
        private readonly List<Row> rows;

        #endregion
    }

    /// <summary>
    /// Exposes one row's colours to the property grid; the colour properties are tied to the hidden
    /// UseCustomColors switch.
    /// </summary>
    public class RowColorPropertyGridView
    {
        #region Construction

        public RowColorPropertyGridView(Row row)
        {
            this.row = row;
        }

        #endregion

        #region Public members

        [PropertyGrid.UseCustomSettings(nameof(UseCustomColors))]
        [PropertyGrid.SortOrder(-1)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_ROW_INDIVIDUALROWCOLOR")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_ROW_INDIVIDUALROWCOLOR")]
        [HelpId(0x1E004033)]
        public System.Drawing.Color BackgroundColor
        {
            get { return row.BackgroundColor; }
            set { row.BackgroundColor = value; }
        }

        [PropertyGrid.UseCustomSettings(nameof(UseCustomColors))]
        [PropertyGrid.SortOrder(-2)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_ROW_INDIVIDUALFORECOLOR")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_ROW_INDIVIDUALFORECOLOR")]
        [HelpId(0x1E004034)]
        public System.Drawing.Color ForegroundColor
        {
            get { return row.ForegroundColor; }
            set { row.ForegroundColor = value; }
        }

        [Browsable(false)]
        public bool UseCustomColors
        {
            get { return row.UseCustomColors; }
            set
            {
                // The row's setter is called only when the value really differs.
                if (row.UseCustomColors != value)
                    row.UseCustomColors = value;
            }
        }
        #endregion

        #region Private members

        private readonly Row row;

        #endregion
    }
}
