/*
 * Defines the bar variant of a linear-scale value cell: it reports its type as Bar, adds a version
 * entry to the base serialization data, and exposes the inherited scale settings to COM through
 * IViBarCell. Each IViBarCell accessor first checks this class's own STAInvoker and, when
 * InvokeRequired is true, re-enters itself through a delegate passed to that invoker. Otherwise it
 * opens an AutomationFlag scope, checks the inherited IsValid and forwards to the cell's
 * ICellInternal or ILinearScaleCellInternal members, throwing COMException when IsValid is false.
 * Apart from the invoker, the class keeps no state of its own.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Represents a bar cell.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ComDefaultInterfaceAttribute(typeof(IViBarCell))]
    [ClassInterface(ClassInterfaceType.None)]
    public class BarValueCell : LinearScaleValueCell, IViBarCell, IBarCellInternal
    {

        /// <summary>
        /// Each instance gets its own invoker from this initializer, deserialized ones included,
        /// and it is not part of the serialized data.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        
        #region Construction and serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="BarValueCell"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public BarValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarValueCell"/> class from serialized data.
        /// </summary>
        /// <param name="info">Serialized data</param>
        /// <param name="context">Streaming context</param>
        protected BarValueCell(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
        #endregion


        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        public override ValueCellTypes CellType
        {
            get
            {
                // A constant needs no backing field or serialized entry, so a bar cell always
                // reports Bar.
                return ValueCellTypes.Bar;
            }
        }

        #endregion


        #region Public methods

        /// <summary>Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.</summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>) for this serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base writes the cell and scale data first, and its serialization constructor
            // restores them, so this override adds only a version marker.
            base.GetObjectData(info, context);
            // The key is distinct from the base's because SerializationInfo throws
            // SerializationException when a name is added twice.
            info.AddValue("BarValueCellVersion", 1);
        }
        #endregion

        #region IViBarCell Member

        /// <summary>
        /// Read-only on the COM side. The value comes from ICellInternal.CellType as a
        /// VariableArrayCellTypeConstants value, not from the ValueCellTypes override above.
        /// </summary>
        VariableArrayCellTypeConstants IViBarCell.CellType
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // CreateDelegate binds to this accessor by its full explicit-interface name;
                    // if the string drifts from IViBarCell's namespace or member name, it throws
                    // ArgumentException before any marshalling happens.
                    STAInvoker.STACallWrapper<VariableArrayCellTypeConstants> stacaller = (STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>), this, "torneTec.Visualization.Automation.IViBarCell.get_CellType");
                    return m_STAInvoker.Call<VariableArrayCellTypeConstants>(stacaller);
                }

                // The AutomationFlag object is disposed when the block exits, whether by return or
                // by the COMException.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ICellInternal)this).CellType;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// The scale accessors below share one pattern and differ only in which
        /// ILinearScaleCellInternal member they forward to and whether its type is double or bool.
        /// </summary>
        double IViBarCell.MaxConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> stacaller = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViBarCell.get_MaxConverted");
                    return m_STAInvoker.Call<double>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    // The getter returns the internal member's value as is, with no conversion at
                    // this layer.
                    if (IsValid)
                        return ((ILinearScaleCellInternal)this).MaxConverted;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> stacaller = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViBarCell.set_MaxConverted");
                    // The return after Call keeps the direct path below from running a second
                    // time.
                    m_STAInvoker.Call<double>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The value goes straight to the internal interface with no checks here, so
                    // any range rule is left to that implementation.
                    if (IsValid)
                        ((ILinearScaleCellInternal)this).MaxConverted = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same pattern, forwarding MaxSource.
        /// </summary>
        double IViBarCell.MaxSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> stacaller = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViBarCell.get_MaxSource");
                    return m_STAInvoker.Call<double>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ILinearScaleCellInternal)this).MaxSource;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> stacaller = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViBarCell.set_MaxSource");
                    // The setter uses the Void wrapper type, so Call returns nothing and only
                    // passes the value through.
                    m_STAInvoker.Call<double>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((ILinearScaleCellInternal)this).MaxSource = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same pattern, forwarding MinConverted.
        /// </summary>
        double IViBarCell.MinConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> stacaller = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViBarCell.get_MinConverted");
                    return m_STAInvoker.Call<double>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ILinearScaleCellInternal)this).MinConverted;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> stacaller = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViBarCell.set_MinConverted");
                    m_STAInvoker.Call<double>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((ILinearScaleCellInternal)this).MinConverted = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Same pattern, forwarding MinSource.
        /// </summary>
        double IViBarCell.MinSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> stacaller = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViBarCell.get_MinSource");
                    return m_STAInvoker.Call<double>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ILinearScaleCellInternal)this).MinSource;
                    // An invalid cell throws instead of returning a default, so COM callers never
                    // receive 0 in place of a real value.
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> stacaller = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViBarCell.set_MinSource");
                    m_STAInvoker.Call<double>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((ILinearScaleCellInternal)this).MinSource = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// UseVariableRange marshals a bool through the bool wrapper types; the rest of the path
        /// matches the double accessors.
        /// </summary>
        bool IViBarCell.UseVariableRange
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> stacaller = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViBarCell.get_UseVariableRange");
                    return m_STAInvoker.Call<bool>(stacaller);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ILinearScaleCellInternal)this).UseVariableRange;
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> stacaller = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViBarCell.set_UseVariableRange");
                    m_STAInvoker.Call<bool>(stacaller, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The bool is forwarded unchanged to the internal member, which holds whatever
                    // effect switching the range source has.
                    if (IsValid)
                        ((ILinearScaleCellInternal)this).UseVariableRange = value;
                    else
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        #endregion
    }
}
