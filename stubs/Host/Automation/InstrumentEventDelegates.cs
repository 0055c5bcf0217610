// Stand-in for the host framework: the event delegates of the base instrument's automation events.
namespace torneTec.Visualization.Automation
{
    public delegate void IConnectableInstrumentEvents_ConnectionAdded_EventHandler(object sender, object connection);

    public delegate void IConnectableInstrumentEvents_ConnectionAdding_EventHandler(object sender, object connection);

    public delegate void IConnectableInstrumentEvents_ConnectionDeleted_EventHandler(object sender, object connection);

    public delegate void IConnectableInstrumentEvents_ConnectionDeleting_EventHandler(object sender, object connection);

    public delegate void IConnectableInstrumentEvents_ValidStateChanged_EventHandler(object sender, bool isValid);

    public delegate void IInstrumentCoreEvents_CustomPropertyChanged_EventHandler(object sender, string propertyName);

    public delegate void IInstrumentCoreEvents_Deleting_EventHandler(object sender);

    public delegate void IInstrumentCoreEvents_SelectionStateChanged_EventHandler(object sender, bool isSelected);

    public delegate void IInstrumentCoreUserInputEvents_KeyDown_EventHandler(object sender, int keyCode, int shift);

    public delegate void IInstrumentCoreUserInputEvents_KeyPress_EventHandler(object sender, int keyAscii);

    public delegate void IInstrumentCoreUserInputEvents_KeyUp_EventHandler(object sender, int keyCode, int shift);

    public delegate void IInstrumentCoreUserInputEvents_MouseClick_EventHandler(object sender, int button, int shift, int x, int y);

    public delegate void IInstrumentCoreUserInputEvents_MouseDoubleClick_EventHandler(object sender, int button, int shift, int x, int y);

    public delegate void IInstrumentCoreUserInputEvents_MouseDown_EventHandler(object sender, int button, int shift, int x, int y);

    public delegate void IInstrumentCoreUserInputEvents_MouseEnter_EventHandler(object sender);

    public delegate void IInstrumentCoreUserInputEvents_MouseHover_EventHandler(object sender);

    public delegate void IInstrumentCoreUserInputEvents_MouseLeave_EventHandler(object sender);

    public delegate void IInstrumentCoreUserInputEvents_MouseMove_EventHandler(object sender, int button, int shift, int x, int y);

    public delegate void IInstrumentCoreUserInputEvents_MouseUp_EventHandler(object sender, int button, int shift, int x, int y);

    public delegate void IInstrumentCoreUserInputEvents_MouseWheel_EventHandler(object sender, int delta, int shift, int x, int y);
}
