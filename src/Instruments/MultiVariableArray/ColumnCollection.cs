using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// A Collection to organize the columns of the multi variable array. This class implements the <see cref="IList{ColumnBase}"/>-interface.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(Automation.IViColumns))]
    [ClassInterface(ClassInterfaceType.None)]
    [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers")]
    [Serializable()]
    public class ColumnCollection : MvaElement, Automation.IViColumns, IList<ColumnBase>, IClipRegionProvider, Automation.Internal.IColumnsInternal
    {
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region AutomationProperties

        int Automation.IViColumns.Count
        {
            get
            {
                // A COM call that arrives off the UI thread is marshalled to it and then runs this
                // same getter again there.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> wrapper = delegate { return ((Automation.IViColumns)this).Count; };
                    return m_STAInvoker.Call(wrapper);
                }

                // The validity check fails as a COMException so that automation clients get a COM
                // error.
                using (new AutomationFlag(true))
                {
                    if (VariableArray.IsValid)
                    {
                        return ((Automation.Internal.IColumnsInternal)this).Count;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion

        #region AutomationMethods

        Automation.IViColumn Automation.IViColumns.Add(torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants VariableArrayColumnType)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<Automation.IViColumn, torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants> wrapper = delegate(torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants x) { return ((Automation.IViColumns)this).Add(x); };
                return m_STAInvoker.Call(wrapper, VariableArrayColumnType);
            }

            using (new AutomationFlag(true))
            {
                if (VariableArray.IsValid)
                {
                    return ((Automation.Internal.IColumnsInternal)this).Add(VariableArrayColumnType);
                }
                else
                {
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        System.Collections.IEnumerator Automation.IViColumns.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<System.Collections.IEnumerator> wrapper = delegate { return ((Automation.IViColumns)this).GetEnumerator(); };
                return m_STAInvoker.Call(wrapper);
            }

            using (new AutomationFlag(true))
            {
                if (VariableArray.IsValid)
                {
                    return ((Automation.Internal.IColumnsInternal)this).GetEnumerator();
                }
                else
                {
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        Automation.IViColumn Automation.IViColumns.Item(int Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<Automation.IViColumn, int> wrapper = delegate(int x) { return ((Automation.IViColumns)this).Item(x); };
                return m_STAInvoker.Call(wrapper, Index);
            }

            using (new AutomationFlag(true))
            {
                if (VariableArray.IsValid)
                {
                    return ((Automation.Internal.IColumnsInternal)this).Item(Index);
                }
                else
                {
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        #endregion

        private readonly List<ColumnBase> columns;

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnCollection"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="MultiVarArray">MultiVariableArray owner</see> of this collection.</param>
        public ColumnCollection(MultiVarArray owner) : base(owner)
        {
            this.columns = new List<ColumnBase>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnCollection"/> class for Serializing purposes.
        /// </summary>
        /// <param name="info">A SerializationInfo object that will be filled with information about this object. May not be NULL.</param>
        /// <param name="context">A StreamingContext instance (normally passed by the runtime system).</param>
        public ColumnCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData.
            this.columns = info.GetValue<List<ColumnBase>>("Columns");
        }

        #endregion

        #region events

        /// <summary>
        /// This event occurs when a new column ist added to the collection.
        /// </summary>
        public event EventHandler<ColumnCollectionStateChangedEventArgs> ColumnAdded;

        /// <summary>
        /// This event occurs when a column is removed from the collection.
        /// </summary>
        public event EventHandler<ColumnCollectionStateChangedEventArgs> ColumnRemoved;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of columns in the <see cref="ColumnCollection">ColumnCollection</see>. This property returns a value from 0 to MaxColumns.
        /// </summary>
        public int Count
        {
            get
            {
                return this.columns.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ColumnCollection">ColumnCollection</see> is without exception always read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        int Automation.Internal.IColumnsInternal.Count
        {
            get
            {
                return Count;
            }
        }

        /// <summary>
        /// Gets or sets the column at the specified index to a new ColumnBase.
        /// </summary>
        /// <value>The <paramref name="index"/> to get or set.</value>
        public ColumnBase this[int index]
        {
            get
            {
                return this.columns[index];
            }
            set 
            {
                this.columns[index] = value;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds an item to the <see cref="ColumnCollection">ColumnCollection</see>.
        /// </summary>
        /// <param name="item">The <see cref="ColumnBase"/> item to add.</param>
        public void Add(ColumnBase item)
        {
            // Add raises ColumnAdded before repositioning and does not call SetModified, while
            // Insert repositions first, raises the event, then marks the array modified.
            this.columns.Add(item);
            OnColumnAdded(new ColumnCollectionStateChangedEventArgs(this.columns.Count-1, item));
            RepositionColumns();
            VariableArray.Rows.OptimizeRowHeight();
        }

        /// <summary>
        /// Adds a new column of the specified type.
        /// </summary>
        /// <param name="type">The column-type to add.</param>
        /// <returns>The added column.</returns>
        public ColumnBase Add(ColumnTypes type)
        {
            ColumnBase column = CreateColumn(type);
            if (column != null)
                this.Add(column);
            return column;
        }

        /// <summary>
        /// Removes all columns from the collection.
        /// </summary>
        public void Clear()
        {
            // Columns are disposed before the list is cleared. ColumnRemoved is not raised for
            // them.
            foreach (ColumnBase col in this.columns)
            {
                col.Dispose();
            }
            this.columns.Clear();
            VariableArray.AdjustScrollArea();
            VariableArray.Rows.OptimizeRowHeight();
            VariableArray.SetModified();
        }

        /// <summary>
        /// Event Handle for Column Width Changed.
        /// </summary>
        /// <param name="sender">This parameter is not used.</param>
        /// <param name="e">This parameter is not used.</param>
        public void ColumnWidthChanged(object sender, EventArgs e)
        {
            RepositionColumns();
        }

        /// <summary>
        /// Determines whether the <see cref="ColumnCollection">ColumnCollection</see> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="ColumnCollection">ColumnCollection</see>.</param>
        /// <returns><see langword="true"/> if item is found in the <see cref="ColumnCollection">ColumnCollection</see>; otherwise, <see langword="false"/>.</returns>
        public bool Contains(ColumnBase item)
        {
            return this.columns.Contains(item);
        }

        /// <summary>
        /// Copies the entire <see cref="ColumnCollection">ColumnCollection</see> to a compatible one-dimensional Array, starting at the specified index of the target Array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from <see cref="ColumnCollection">ColumnCollection</see>. The Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(ColumnBase[] array, int arrayIndex)
        {
            this.columns.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Draws the invalidated items.
        /// </summary>
        /// <param name="e"> A <see cref="PaintEventArgs">PaintEventArgs</see> that  contains information about the paint event.</param>
        public override void Draw(PaintEventArgs e)
        {
            // Only the visible range is drawn. This assumes first and last are valid indices; an
            // empty range needs first greater than last.
            int first, last;
            VariableArray.GetIndicesOfFirstAndLastVisibleColumn(out first, out last);
            for (int i = first; i <= last; i++)
            {
                columns[i].Draw(e);
            }
        }

        /// <summary>
        /// Cuts out the figure associated with this instance from the given path.
        /// </summary>
        /// <param name="g">the graphics object</param>
        public void ExcludeClipRegion(Graphics g)
        {
            int first, last;
            VariableArray.GetIndicesOfFirstAndLastVisibleColumn(out first, out last);
            for (int i = first; i <= last; i++)
            {
                columns[i].ExcludeClipRegion(g);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="ColumnCollection"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{ColumnBase}"/> that can be used to iterate through the <see cref="ColumnCollection"/>.</returns>
        public IEnumerator<ColumnBase> GetEnumerator()
        {
            return this.columns.GetEnumerator();
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo">SerializationInfo</see> object with the data needed to serialize the instance on which this method is called.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo">SerializationInfo</see> object to populate with data. May not be null.</param>
        /// <param name="context">This parameter is unused.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // The version number is written for readers; the constructor here does not check it.
            info.AddValue("ColumnCollectionVersion", 1);
            info.AddValue("Columns", columns);
        }

        /// <summary>
        /// Determines the index of a specific <see cref="ColumnBase"/> in the <see cref="ColumnCollection">ColumnCollection</see>. Returns -1 if <paramref name="item"/> doesn't exist.
        /// </summary>
        /// <param name="item">The <see cref="ColumnBase">object</see> to locate in the <see cref="ColumnCollection">ColumnCollection</see>.</param>
        /// <returns>The index of a specific <see cref="ColumnBase"/>, or -1 if <paramref name="item"/> doesn't exist.</returns>
        public int IndexOf(ColumnBase item)
        {
            return this.columns.IndexOf(item);
        }

        /// <summary>
        /// Inserts a new column of the specified type at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the column should be inserted.</param>
        /// <param name="type">The column-type to add.</param>
        /// <returns>The added Column.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">index</exception>/>
        public ColumnBase Insert(int index, ColumnTypes type)
        {
            ColumnBase column = CreateColumn(type);
            if (column != null)
                this.Insert(index, column);
            return column;
        }

        /// <summary>
        /// Inserts an item to the <see cref="ColumnCollection"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The <see cref="ColumnBase">object</see> to insert.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">index</exception>/>
        public void Insert(int index, ColumnBase item)
        {
            this.columns.Insert(index, item);
            RepositionColumns();
            OnColumnAdded(new ColumnCollectionStateChangedEventArgs(index, item));
            VariableArray.Rows.OptimizeRowHeight();
            VariableArray.SetModified();
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the  <see cref="ColumnCollection">ColumnCollection</see>.
        /// </summary>
        /// <param name="item">The <see cref="ColumnBase">object</see> to remove from the  <see cref="ColumnCollection">ColumnCollection</see>.</param>
        /// <returns><see langword="true"/> if item was successfully removed  from the  <see cref="ColumnCollection">ColumnCollection</see>; otherwise, <see langword="false"/>. This method also returns <see langword="false"/> if item is not found in the original  <see cref="ColumnCollection">ColumnCollection</see>.</returns>
        public bool Remove(ColumnBase item)
        {
            bool ret = false;
            if (this.columns.IndexOf(item) >= 0)
            {
                // The second IndexOf scans the list again. The index it finds is the first
                // occurrence.
                Remove(this.columns.IndexOf(item));
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Removes the <see cref="ColumnBase">element</see> at the specified index of the <see cref="ColumnCollection">ColumnCollection</see>.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="ColumnBase">element</see> to remove.</param>
        /// <exception cref="System.IndexOutOfRangeException">index</exception>/>
        public void Remove(int index)
        {
            // Unlike RemoveAt, an index out of range throws here instead of being ignored.
            if (index < 0 || index >= this.columns.Count)
                throw new IndexOutOfRangeException();

            ColumnBase col = this.columns[index];
            this.columns.RemoveAt(index);
            // Here the column is disposed before ColumnRemoved is raised and before layout, while
            // RemoveAt raises the event first. Handlers of this overload get a column that is
            // already disposed.
            col.Dispose();
            OnColumnRemoved(new ColumnCollectionStateChangedEventArgs(index, col));
            RepositionColumns();
            VariableArray.Rows.OptimizeRowHeight();
            VariableArray.SetModified();
        }

        /// <summary>
        /// Removes the <see cref="ColumnBase">element</see> at the specified index of the <see cref="ColumnCollection">ColumnCollection</see>.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="ColumnBase">element</see> to remove.</param>
        public void RemoveAt(int index)
        {
            // Out of range is ignored without an error, unlike Remove(int).
            if (index < 0 || index >= this.columns.Count)
                return;

            ColumnBase col = this.columns[index];
            this.columns.RemoveAt(index);
            RepositionColumns();
            OnColumnRemoved(new ColumnCollectionStateChangedEventArgs(index, col));
            col.Dispose();
            VariableArray.Rows.OptimizeRowHeight();
            VariableArray.SetModified();
        }

        #endregion

        #region private/internal methods

        #region IColumnsInternal implementation

        Automation.IViColumn Automation.Internal.IColumnsInternal.Add(torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants variableArrayColumnType)
        {
            Automation.IViColumn retVal = null;
            // Column type values not listed here give null and add no column.
            switch (variableArrayColumnType)
            {
                case torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants.IndicatorCell:  
                    retVal = Add(ColumnTypes.Indicator);
                    break;

                case torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants.LabelCell:
                    retVal = Add(ColumnTypes.Label);
                    break;

                case torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants.MinMaxCell:    
                    retVal = Add(ColumnTypes.MinMax);
                    break;

                case torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants.RangeCheckCell:   
                    retVal = Add(ColumnTypes.RangeCheck);
                    break;

                case torneTec.Common.Automation.Enums.VariableArrayColumnTypeConstants.ValueCell:
                    retVal = Add(ColumnTypes.Value);
                    break;
            }
            return retVal;
        }

        System.Collections.IEnumerator Automation.Internal.IColumnsInternal.GetEnumerator()
        {
            return new ColumnCollectionEnumerator(this);
        }

        /// <summary>
        /// An index out of range from the list becomes IndexOutOfRangeException for automation
        /// callers. The original exception's inner exception is kept, not the original exception
        /// itself.
        /// </summary>
        Automation.IViColumn Automation.Internal.IColumnsInternal.Item(int index)
        {
            try
            {
                return this[index];
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new IndexOutOfRangeException(ex.Message, ex.InnerException);
            }
        }

        #endregion

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="System.Collections.IEnumerator">IEnumerator</see> object that can be used to iterate through the collection.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.columns.GetEnumerator();
        }

        /// <summary>
        /// Returns null for a type not handled here. Add and Insert then add nothing and return
        /// null.
        /// </summary>
        internal ColumnBase CreateColumn(ColumnTypes type)
        {
            ColumnBase column = null;
            switch (type)
            {
                case ColumnTypes.Value:
                    {
                        column = new ValueColumn(VariableArray);
                        column.Header.Text = "Value";
                    }
                    break;
                case ColumnTypes.RangeCheck:
                    {
                        column = new RangeCheckColumn(VariableArray);
                        column.Header.Text = "RangeCheck";
                    }
                    break;
                case ColumnTypes.MinMax:
                    {
                        column = new MinMaxColumn(VariableArray);
                        column.Header.Text = "MinMax";
                    }
                    break;
                case ColumnTypes.Label:
                    {
                        column = new LabelColumn(VariableArray);
                        column.Header.Text = "Label";
                    }
                    break;
                case ColumnTypes.Indicator:
                    {
                        column = new IndicatorColumn(VariableArray);
                        column.Header.Text = "Indicator";
                    }
                    break;
            }

            return column;
        }

        /// <summary>
        /// Returns the element directly to the left of sender: the previous column, or the row
        /// header for the first column. Returns null when sender is not in the collection.
        /// </summary>
        internal IColumn GetColumnLeft(ColumnBase sender)
        {
            int id = this.columns.IndexOf(sender);
            IColumn retVal = null;
            if (id > 0)
                retVal = this.columns[id - 1];
            else if (id == 0)
                retVal = this.VariableArray.Header.RowHeader;

            return retVal;
        }

        internal void MoveDown(int id)
        {
            // The last column has no right neighbour, so it cannot move down and the call does
            // nothing.
            if (id < 0 || id >= this.columns.Count - 1)
                return;

            ColumnBase col = this[id];
            this.columns[id] = this.columns[id + 1];
            this.columns[id + 1] = col;
            // Row cells are held in column order, so each row swaps the same two positions to keep
            // its cells matched to their columns.
            foreach (Row row in VariableArray.Rows)
            {
                row.ExchangeCellsInList(id, id + 1);
            }
            RepositionColumns();
        }

        /// <summary>
        /// Moves a column one neighbour swap at a time, so the cells in every row follow the same
        /// path. newid is not checked. Each MoveDown or MoveUp ignores a step past either end, so a
        /// target outside the range leaves the column at the first or last position.
        /// </summary>
        internal void MoveTo(int id, int newid)
        {
            if (id < 0 || id > this.columns.Count - 1)
                return;

            int difference = newid - id;
            if (difference > 0)
            {
                // Each swap moves the column one place down, so the column is now at id + i. From
                // 1 to 3 this calls MoveDown(1), then MoveDown(2).
                for (int i = 0; i < difference; i++)
                {
                    MoveDown(id + i);
                }
            }

            if (difference < 0)
            {
                // The same idea going up: from 3 to 1 this calls MoveUp(3), then MoveUp(2).
                for (int i = 0; i < difference * (-1); i++)
                {
                    MoveUp(id - i);
                }
            }
        }

        internal void MoveUp(int id)
        {
            // Index 0 cannot move up, so the call does nothing.
            if (id <= 0 || id >= this.columns.Count)
                return;

            ColumnBase col = this[id];
            this.columns[id] = this.columns[id - 1];
            this.columns[id - 1] = col;
            foreach (Row row in VariableArray.Rows)
            {
                row.ExchangeCellsInList(id, id - 1);
            }
            RepositionColumns();
        }

        internal void OnColumnAdded(ColumnCollectionStateChangedEventArgs e)
        {
            if (ColumnAdded != null)
            {
                ColumnAdded(this, e);
            }
        }

        /// <summary>
        /// A column's left edge is stored as the width of its left neighbour. With the neighbour at
        /// 100 and the sender moved to 130, the neighbour becomes 30 wide. A left edge placed
        /// before the neighbour gives width 0, never a negative width.
        /// </summary>
        internal void OnColumnLeftChanged(ColumnBase sender)
        {
            int id = this.columns.IndexOf(sender);

            if (id > 0)
            {
                int width = sender.Left - this.columns[id - 1].Left;
                this.columns[id - 1].Width = Math.Max(width, 0);
                RepositionColumns();
            }
            else
            {
                VariableArray.Header.RowHeader.Width = sender.Left;
            }
        }

        internal void OnColumnRemoved(ColumnCollectionStateChangedEventArgs e)
        {
            if (ColumnRemoved != null)
            {
                ColumnRemoved(this, e);
            }
        }

        internal void RepositionColumns(bool adjustScrollArea = true)
        {
            int pos = VariableArray.ContentBoundsLeft ;
            // Width is read before Left is set, so a Left setter that reports back through
            // OnColumnLeftChanged still sees the width the column had before this pass.
            foreach (ColumnBase col in this.columns)
            {
                int width = col.Width;
                col.Left = pos;
                pos += width;
            }

            VariableArray.Invalidate();
            if (adjustScrollArea)
            {
                VariableArray.AdjustScrollArea();
            }
        }
        #endregion

        #region dispose logic

        /// <summary>
        /// Releases all resources used by MvaElement. If <paramref name="disposing"/> equals true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed. If <paramref name="disposing"/> equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">true, if user's code called Dispose; otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            // Every column is disposed whatever the value of disposing.
            foreach (ColumnBase col in this.columns)
            {
                col.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
