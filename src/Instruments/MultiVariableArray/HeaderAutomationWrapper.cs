/*
 * Exposes a variable array instrument's header settings (custom header text, whether custom header
 * settings are used, header visibility and variable-info display) as a COM-visible object. Each
 * public accessor first asks the invoker whether the call must be handed over. If so, it binds a
 * delegate to that same accessor by name and passes it to the invoker. Otherwise it holds an
 * AutomationFlag, rejects the call with a COMException when the row array is no longer valid, and
 * forwards to the internal interface members. Those internal members read or write the
 * instrument's properties directly.
 */
using System;
using torneTec.Common.Automation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Main automation object for MultiVariableArrays' header
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IViHeaderWithVarInfo))]
    public class HeaderAutomationWrapper : IViHeaderWithVarInfo, IHeaderWithVarInfoInternal, IHeaderBaseInternal
    {
        /// <summary>
        /// One invoker per wrapper; every public getter and setter consults it before touching the
        /// instrument.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Backing object for all the internal header members; the wrapper keeps no header state of
        /// its own.
        /// </summary>
        private readonly VariableArrayInstrument variableArrayInstrument;

        /// <summary>
        /// Constructor. Creates and initializes a new AutomationWrapper for a 
        /// <see cref="MultiVariableArray"/>
        /// </summary>
        /// <param name="variableArrayInstrument">
        /// MultiVariableArray for which the AutomationWrapper is to be created
        /// </param>
        public HeaderAutomationWrapper(VariableArrayInstrument variableArrayInstrument)
        {
            this.variableArrayInstrument = variableArrayInstrument;
            // The row array is captured once here and is used only for the IsValid guard; a null
            // instrument throws NullReferenceException on this line.
            VariableArray = variableArrayInstrument.VariableRowArray;
        }

        #region IViHeaderWithVarInfo Members
        #region Properties
        /// <inheritdoc/>
        string IViHeaderWithVarInfo.CustomHeaderText
        {
            get
            {
                // When the invoker requires it, the getter reads nothing itself and returns
                // whatever the invoker's Call yields for the delegate built below.
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> del;
                    // The string must match the name of this explicit interface accessor exactly,
                    // including the namespace. If the interface or namespace is renamed,
                    // CreateDelegate throws ArgumentException at runtime instead of the mismatch
                    // showing up at build time.
                    del = (STACallWrapper<string>) Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.get_CustomHeaderText");
                    return m_STAInvoker.Call(del);
                }
                // The using block keeps the flag alive across both the validity check and the
                // forwarded read, and disposes it even when the COMException is thrown.
                using (new AutomationFlag(true))
                {
                    // An invalid row array turns every automation access into a COMException with
                    // the same message, for reads and writes alike.
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { return ((IHeaderBaseInternal)this).CustomHeaderText; }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<string> del;
                    // This mirrors the getter path: the new value is passed to Call together with
                    // the delegate.
                    del = (STACallWrapperVoid<string>) Delegate.CreateDelegate(typeof(STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.set_CustomHeaderText");
                    m_STAInvoker.Call(del, value);
                    // Without this return the setter would go on to perform the direct write below
                    // as well as the handed-over one.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { ((IHeaderBaseInternal)this).CustomHeaderText = value; }
                }
            }
        }

        /// <inheritdoc/>
        bool IViHeaderWithVarInfo.DisplayVariableInfo
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> del;
                    del = (STACallWrapper<bool>) Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.get_DisplayVariableInfo");
                    return m_STAInvoker.Call(del);
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { return ((IHeaderWithVarInfoInternal)this).DisplayVariableInfo; }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> del;
                    del = (STACallWrapperVoid<bool>) Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.set_DisplayVariableInfo");
                    m_STAInvoker.Call(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { ((IHeaderWithVarInfoInternal)this).DisplayVariableInfo = value; }
                }
            }
        }

        /// <inheritdoc/>
        bool IViHeaderWithVarInfo.UseCustomHeaderSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> del;
                    // Same pattern as the other properties; the delegate type and accessor name
                    // must both agree with this property's bool type, or the cast or
                    // CreateDelegate fails.
                    del = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.get_UseCustomHeaderSettings");
                    return m_STAInvoker.Call(del);
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { return ((IHeaderBaseInternal)this).UseCustomHeaderSettings; }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> del;
                    del = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.set_UseCustomHeaderSettings");
                    m_STAInvoker.Call(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { ((IHeaderBaseInternal)this).UseCustomHeaderSettings = value; }
                }
            }
        }

        /// <inheritdoc/>
        bool IViHeaderWithVarInfo.Visible
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> del;
                    del = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.get_Visible");
                    return m_STAInvoker.Call(del);
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { return ((IHeaderBaseInternal)this).Visible; }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> del;
                    del = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViHeaderWithVarInfo.set_Visible");
                    m_STAInvoker.Call(del, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The write passes through IHeaderBaseInternal and ends at the instrument's
                    // HeaderVisible property.
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { ((IHeaderBaseInternal)this).Visible = value; }
                }
            }
        }
        #endregion
        #endregion
        #region IHeaderWithVarInfoInternal Members
        /// <inheritdoc/>
        string IHeaderBaseInternal.CustomHeaderText
        {
            // The internal members skip both the invoker check and the validity guard, so code
            // that calls them directly gets no COMException for an invalid array.
            get { return variableArrayInstrument.CustomHeaderText; }
            set { variableArrayInstrument.CustomHeaderText = value; }
        }

        /// <inheritdoc/>
        bool IHeaderBaseInternal.UseCustomHeaderSettings
        {
            // The public UseCustomHeaderSettings name maps onto the instrument's
            // UseCustomHeaderVisibility property.
            get { return variableArrayInstrument.UseCustomHeaderVisibility; }
            set { variableArrayInstrument.UseCustomHeaderVisibility = value; }
        }

        /// <inheritdoc/>
        bool IHeaderBaseInternal.Visible
        {
            get { return variableArrayInstrument.HeaderVisible; }
            set { variableArrayInstrument.HeaderVisible = value; }
        }

        /// <inheritdoc/>
        bool IHeaderWithVarInfoInternal.DisplayVariableInfo
        {
            // DisplayVariableInfo is the only member reached through IHeaderWithVarInfoInternal;
            // the other three go through IHeaderBaseInternal.
            get { return variableArrayInstrument.DisplayVarInfo; }
            set { variableArrayInstrument.DisplayVarInfo = value; }
        }
        #endregion

        /// <summary>
        /// Get-only and set solely in the constructor, so the wrapper keeps the original row array
        /// even if the instrument's VariableRowArray later returns a different one.
        /// </summary>
        private VariableRowArray VariableArray { get; }
    }
}
