/*
 * Holds the rows of a MultiVarArray and exposes them to COM automation through IViRows. Each
 * IViRows member first checks whether the STAInvoker must marshal the call and, if so, re-issues
 * the same member through it. Otherwise it raises an AutomationFlag, rejects an invalid
 * VariableArray with a COMException, and forwards to the matching IRowsInternal member, which
 * works on the base RowCollection. Rows are created as VariableRow objects built with the factory
 * supplied at construction or restored from serialization. Removing a connected row disconnects
 * its variables first, and disposal disposes every contained row once.
 */
using System;
using System.Collections;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization;
using System.Runtime.Serialization;
using torneTec.Visualization.Layouter;
using System.Runtime.CompilerServices;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	/// <summary>
	/// Instrument Architecture second level class of the VariableArrayInstrument.
	/// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViRows))]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable]
    public class VariableRowCollection : RowCollection, IViRows, IRowsInternal
	{
		/// <summary>
		/// Decides whether an automation call must be moved onto another thread and performs that
		/// call.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		private readonly IVariableManagerFactory variableManagerFactory;

        private readonly object lockObject = new object();

        private bool disposed;

        /// <summary>
        /// The number of Row instances contained in the RowCollection.
        /// </summary>
        int IViRows.Count
        {
            get
            {
                // Wraps this same getter so the invoker can run it on its thread and return its
                // result.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> caller = () => ((IViRows)this).Count;
                    return m_STAInvoker.Call(caller);
                }
                using (new AutomationFlag(true))
                {
                    // Automation access to an invalid array is refused with a COMException instead
                    // of reaching the row data.
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((IRowsInternal)this).Count;
                }
            }
        }

        /// <summary>
        /// Adds a Row to the RowCollection and returns it.
        /// </summary>
        IViRow IViRows.Add()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IViRow> caller = ((IViRows)this).Add;
                return m_STAInvoker.Call(caller);
            }
            using (new AutomationFlag(true))
            {
                if (!base.VariableArray.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((IRowsInternal)this).Add();
            }
        }

        /// <summary>
        /// Deletes all Row instances in this RowCollection.
        /// </summary>
        void IViRows.Clear()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid caller = ((IViRows)this).Clear;
                m_STAInvoker.Call(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IRowsInternal)this).Clear();
                }
            }
        }

        /// <summary>
        /// Returns .NET IEnumerator.
        /// </summary>
        IEnumerator IViRows.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> caller = ((IViRows)this).GetEnumerator;
                return m_STAInvoker.Call(caller);
            }
            using (new AutomationFlag(true))
            {
                if (!base.VariableArray.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((IRowsInternal)this).GetEnumerator();
            }
        }

        /// <summary>
        /// The default Item property returns the row at the specified index.
        /// </summary>
        IViRow IViRows.Item(int Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IViRow, int> caller = ((IViRows)this).Item;
                return m_STAInvoker.Call(caller, Index);
            }
            using (new AutomationFlag(true))
            {
                if (!base.VariableArray.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }
                return ((IRowsInternal)this).Item(Index);
            }
        }

		public VariableRowCollection(MultiVarArray owner, IVariableManagerFactory factory)
			: base(owner)
		{
			variableManagerFactory = factory;
		}

		protected VariableRowCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the factory under the same key GetObjectData writes it with. The two must stay
			// in step for deserialized collections to create rows.
			variableManagerFactory = info.GetValue<IVariableManagerFactory>("IVariableManagerFactory");
		}

		/// <summary>
		/// The number of Row instances contained in the RowCollection.
		/// </summary>
		int IRowsInternal.Count
		{
			get
			{
				return Count;
			}
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Writes a version marker for this class's part of the data next to the base class's
			// data.
			info.AddValue("VariableRowCollectionVersion", 1);
			info.AddValue("IVariableManagerFactory", variableManagerFactory);
		}

		public override bool Remove(Row item)
		{
			// Only for a VariableRow whose VariableArray manager has a connection object, is
			// valid, and belongs to a ConnectableInstrument that is not deleted. The manager is
			// marked as deleting a row before all its variables are disconnected. That happens
			// before the base removal.
			if (item is VariableRow variableRow && variableRow.VariableManager is VariableManagerVarArray { ConnectionObject: not null, IsValid: true } variableManagerVarArray && variableManagerVarArray.Instrument is ConnectableInstrument connectableInstrument && !connectableInstrument.IsDeleted)
			{
				variableManagerVarArray.DeleteRowInProgress = true;
				variableManagerVarArray.ConnectionObject.DisconnectAllVariables(variableManagerVarArray);
			}
			// The base result is returned unchanged, whether or not the disconnection above ran.
			bool result = base.Remove(item);
			VariableArrayInstrument instrument = Instrument;
			// With no owning instrument there is no connection-state border to refresh.
			if (instrument == null)
			{
				return result;
			}
			instrument.UpdateConnectionStateBorder();
			return result;
		}

		/// <summary>
		/// Adds a Row to the RowCollection and returns it.
		/// </summary>
		IViRow IRowsInternal.Add()
		{
			return Add() as IViRow;
		}
		
		/// <summary>
		/// Deletes all Row instances in this RowCollection.
		/// </summary>
		void IRowsInternal.Clear()
		{
			Clear();
		}

		/// <summary>
		/// Returns .NET IEnumerator.
		/// </summary>
		IEnumerator IRowsInternal.GetEnumerator()
		{
			return new RowCollectionEnumerator(this);
		}

		/// <summary>
		/// The default Item property returns the row at the specified index.
		/// </summary>
		IViRow IRowsInternal.Item(int index)
		{
            // Callers of the IViRows Item member receive IndexOutOfRangeException for a bad index.
            // It carries the message and inner exception of the original
            // ArgumentOutOfRangeException.
            try
            {
                return this[index] as IViRow;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new IndexOutOfRangeException(ex.Message, ex.InnerException);
            }
		}

		internal override Row CreateRow()
		{
			// Each new row gets the shared factory, so every row builds its variable manager from
			// the same source.
			return new VariableRow(VariableArray, this, variableManagerFactory);
		}

		protected override void Dispose(bool disposing)
		{
			// The base dispose runs on every call, before the flag is checked.
			base.Dispose(disposing);
			// The lock and the disposed flag make sure the rows are disposed only once, even with
			// repeated or concurrent calls. The flag is set even when disposing is false, so a
			// later call with true does not dispose the rows.
			lock (lockObject)
			{
				if (disposed)
				{
					return;
				}
				if (disposing)
				{
					foreach (Row item in this)
					{
						item.Dispose();
					}
				}
				disposed = true;
			}
		}
    }
}
