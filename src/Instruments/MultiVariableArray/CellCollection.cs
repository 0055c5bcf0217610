#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Common.Automation;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

#endregion

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    ///     Collection containing the cells of one variable array row.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViCells))]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable]
    public class CellCollection :
        MarshalByRefObject,
#if !TESTPACKAGE
        IViCells,
#endif
        IList<GridCell>,
        ISerializable,
        ICellsInternal
    {
        #region Fields (2)

        private readonly List<GridCell> cells;
        private readonly Row row;

        #endregion Fields

        #region IViCells Members

#if !TESTPACKAGE
        int IViCells.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> staCallWrapper =
                        new STAInvoker.STACallWrapper<int>(
                            () => ((IViCells)this).Count);
                    return m_STAInvoker.Call(staCallWrapper);
                }
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ICellsInternal)this).Count;
                    throw new COMException(@"Object is invalid.");
                }
            }
        }
#endif

#if !TESTPACKAGE
        /// <summary>
        ///     Returns an enumerator that iterates through the Cin Cell Collection.
        /// </summary>
        /// <remarks>
        ///     IEnumerator was chosen in order to enable enumeration in VBScript. Check this knowledge base article on MSDN:
        ///     http://support.microsoft.com/default.aspx?scid=kb;EN-US;q150413.<br />
        /// </remarks>
        IEnumerator IViCells.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> staCallWrapper =
                    new STAInvoker.STACallWrapper<IEnumerator>(
                        ((IViCells)this).GetEnumerator);
                return m_STAInvoker.Call(staCallWrapper);
            }
            using (AutomationFlag flag = new AutomationFlag(true))
            {
                if (IsValid)
                    return ((ICellsInternal)this).GetEnumerator();
                throw new COMException(@"Object is invalid.");
            }
        }
#endif

#if !TESTPACKAGE
        /// <summary>
        ///     Returns the value of a cell.
        /// </summary>
        object IViCells.Item(int Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<object, int> staCallWrapper =
                    new STAInvoker.STACallWrapper<object, int>(
                        ((IViCells)this).Item);
                return m_STAInvoker.Call(staCallWrapper, Index);
            }
            using (AutomationFlag flag = new AutomationFlag(true))
            {
                if (IsValid)
                    return ((ICellsInternal)this).Item(Index);
                throw new COMException(@"Object is invalid.");
            }
        }
#endif

        #endregion

        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Construction

        /// <summary>
        ///     Constructs the CellCollection.
        /// </summary>
        public CellCollection(Row owner)
        {
            cells = new List<GridCell>();
            row = owner;
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        ///     Initializes a new instance of the CellCollection class with serialized data.
        /// </summary>
        /// <remarks>
        ///     For more information about this API, please visit the online MSDN documentation:
        ///     http://msdn2.microsoft.com/en-us/library/system.runtime.serialization.serializable.aspx.
        /// </remarks>
        protected CellCollection(SerializationInfo info, StreamingContext context)
        {
            int version = info.GetInt32("CellCollectionVersion");
            cells = info.GetValue<List<GridCell>>("CellCollectionCells");

            if (version > 1)
                row = info.GetValue<Row>("CellCollectionOwner");
        }

        #endregion

        #region Properties (6)

        /// <summary>
        ///     Returns the number of elements in the Cell Collection.
        /// </summary>
        public int Count
        {
            get { return cells.Count; }
        }


        /// <summary>
        ///     Returns false since the collection is not read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        int ICellsInternal.Count
        {
            get { return Count; }
        }


        internal MultiVarArray VariableArray
        {
            get { return row?.VariableArray; }
        }


        /// <summary>
        ///     Gets object validity. Returns true if object has not been disposed, otherwise false.
        /// </summary>
        protected internal bool IsValid
        {
            get
            {
                bool isValid = false;
                if (VariableArray == null)
                    isValid = true;
                else
                {
                    MultiVarArray multiVariableArray = VariableArray;
                    if (multiVariableArray != null && multiVariableArray.IsValid)
                    {
                        Row owner = row;
                        if (owner != null && owner.IsValid)
                            isValid = true;
                    }
                }
                return isValid;
            }
        }

        #endregion Properties

        #region Indexers (1)

        /// <summary>
        ///     Returns and sets an item of the CellCollection.
        /// </summary>
        public GridCell this[int index]
        {
            get { return cells[index]; }
            set { cells[index] = value; }
        }

        #endregion Indexers

        #region Methods (15)

        /// <summary>
        ///     Adds an item to the collection.
        /// </summary>
        public void Add(GridCell item)
        {
            cells.Add(item);
            UpdateMinMaxMacroEnabled();
        }


        /// <summary>
        ///     Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            cells.Clear();
            UpdateMinMaxMacroEnabled();
        }


        /// <summary>
        ///     Determines whether a value is in the cell collection.
        /// </summary>
        public bool Contains(GridCell item)
        {
            return cells.Contains(item);
        }


        /// <summary>
        ///     Copies the entire Cell Collection to a compatible one-dimensional array, starting at the specified index of the
        ///     target array.
        /// </summary>
        public void CopyTo(GridCell[] array, int arrayIndex)
        {
            cells.CopyTo(array, arrayIndex);
        }


        /// <summary>
        ///     Returns an enumerator that iterates through the Cin Cell Collection.
        /// </summary>
        /// <remarks>
        ///     For more information about this API, please visit the online MSDN documentation:
        ///     http://msdn2.microsoft.com/en-us/library/98kf2dct(VS.80).aspx.<br />
        /// </remarks>
        public IEnumerator<GridCell> GetEnumerator()
        {
            return cells.GetEnumerator();
        }


        /// <summary>
        ///     Gets it needed for serialization.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CellCollectionVersion", 2);
            info.AddValue("CellCollectionCells", cells);
            info.AddValue("CellCollectionOwner", row);
        }


        /// <summary>
        ///     Returns the index of the specified item.
        /// </summary>
        public int IndexOf(GridCell item)
        {
            return cells.IndexOf(item);
        }


        /// <summary>
        ///     Inserts a new cell into the collection at the specified position.
        /// </summary>
        public void Insert(int index, GridCell item)
        {
            cells.Insert(index, item);
            UpdateMinMaxMacroEnabled();
        }


        /// <summary>
        ///  Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(GridCell item)
        {
            var ret = cells.Remove(item);
            if (ret)
            {
                UpdateMinMaxMacroEnabled();
            }

            return ret;
        }


        /// <summary>
        ///  Removes an item at a specified index.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            cells.RemoveAt(index);
            UpdateMinMaxMacroEnabled();
        }

        #endregion

        #region ICellsInternal Members

        /// <summary>
        ///     Returns an enumerator that iterates through the Cin Cell Collection.
        /// </summary>
        /// <remarks>
        ///     IEnumerator was chosen in order to enable enumeration in VBScript. Check this knowledge base article on MSDN:
        ///     http://support.microsoft.com/default.aspx?scid=kb;EN-US;q150413.<br />
        /// </remarks>
        IEnumerator ICellsInternal.GetEnumerator()
        {
            return new CellCollectionEnumerator(this);
        }


        /// <summary>
        ///     Returns the value of a cell.
        /// </summary>
        object ICellsInternal.Item(int index)
        {
            try
            {
                return cells[index];
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new IndexOutOfRangeException(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        ///     Returns an enumerator that iterates through the Cin Cell Collection.
        /// </summary>
        /// <remarks>
        ///     For more information about this API, please visit the online MSDN documentation:
        ///     http://msdn2.microsoft.com/en-us/library/92t2ye13(VS.80).aspx.<br />
        /// </remarks>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new CellCollectionEnumerator(this);
        }

        #endregion

        /// <summary>
        /// Updates the enabled state of the min/max macros. 
        /// </summary>
        /// <remarks>
        /// The enabled state must be updated if the cell collection is changed.
        /// </remarks>
        private void UpdateMinMaxMacroEnabled()
        {
            VariableRow? variableRow = row as VariableRow;
            variableRow?.UpdateMinMaxMacroEnabled();
        }
    }
}
