using System.Runtime.Serialization;
using System.Windows.Automation.Provider;
using torneTec.Visualization.UIAutomation.MultiVariableArray;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

[Serializable]
public class VariableRowArray : MultiVarArray
{
    /// <summary>
    /// Object id UIA passes in the message's LParam when it asks a window for its root provider.
    /// </summary>
    private const long UiaRootObjectId = -25;

    private readonly IVariableManagerFactory varMgrFactory;
    private VariableArrayInstrumentProvider uiaProvider;

    public VariableRowArray(IVariableManagerFactory factory, Common.IControlColorProvider initColProv, IGlobalFontAccess initFontProv, IModifiedReciever modifiedReceiver, IRequiredExtentReceiver extentReceiver)
        : base(initColProv, initFontProv, modifiedReceiver, extentReceiver)
    {
        varMgrFactory = factory;
    }

    /// <summary>
    /// The instrument's UI Automation root, built once: the answer to the window's UIA request
    /// and to the host's GetUIAutomationProvider.
    /// </summary>
    internal VariableArrayInstrumentProvider UIAutomationProvider => uiaProvider ??= new VariableArrayInstrumentProvider(Instrument, this);

    // For deserialization
    protected VariableRowArray(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The factory is read back under the same name GetObjectData stores it with.
        varMgrFactory = info.GetValue<IVariableManagerFactory>(nameof(IVariableManagerFactory));
    }

    /// <inheritdoc />
    /// <summary>
    /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
    /// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
    /// <formalPara>
    /// <legacyBold>Version 1:</legacyBold>
    /// This version adds save "1" an as integer and the current <see cref="IVariableManagerFactory"/> object to the serialized <see cref="VariableRowArray"/> instance.
    /// </formalPara>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        // Version mark for the stored layout of this class; the factory follows it.
        info.AddValue("VariableRowArrayVersion", 1);
        info.AddValue(nameof(IVariableManagerFactory), varMgrFactory);
    }

    protected override RowCollection CreateRowCollection()
    {
        // Rows are created through the variable manager factory so each row can own its own
        // variable manager.
        return new VariableRowCollection(this, varMgrFactory);
    }

    /// <inheritdoc />
    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
        // Check for the Accessibility Object request posted by UIA
        if (m.Msg == 0x3D && m.LParam.ToInt64() == UiaRootObjectId)
        {
            // Create the custom UIA provider.
            uiaProvider ??= new VariableArrayInstrumentProvider(Instrument, this);

            // Return the UIA provider to UIA
            m.Result = AutomationInteropProvider.ReturnRawElementProvider(
                m.HWnd, m.WParam, m.LParam, uiaProvider);
            // Returning keeps the base window procedure from answering the same request.
            return;
        }

        else if (m.Msg == 0x21 && Focused)
        {
            return;
        }

        // All other messages keep the default behaviour.
        base.WndProc(ref m);
    }
}
