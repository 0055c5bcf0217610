// Stand-in for the host framework: the CLR event interfaces of the base instrument.
namespace torneTec.Visualization.Automation
{
    public interface IViConnectableInstrumentEvents
    {
        event IConnectableInstrumentEvents_ConnectionAdded_EventHandler ConnectionAdded;

        event IConnectableInstrumentEvents_ConnectionAdding_EventHandler ConnectionAdding;

        event IConnectableInstrumentEvents_ConnectionDeleted_EventHandler ConnectionDeleted;

        event IConnectableInstrumentEvents_ConnectionDeleting_EventHandler ConnectionDeleting;

        event IConnectableInstrumentEvents_ValidStateChanged_EventHandler ValidStateChanged;
    }

    public interface IViInstrumentCoreEvents
    {
        event IInstrumentCoreEvents_CustomPropertyChanged_EventHandler CustomPropertyChanged;

        event IInstrumentCoreEvents_Deleting_EventHandler Deleting;

        event IInstrumentCoreEvents_SelectionStateChanged_EventHandler SelectionStateChanged;
    }

    public interface IViInstrumentCoreUserInputEvents
    {
        event IInstrumentCoreUserInputEvents_KeyDown_EventHandler KeyDown;

        event IInstrumentCoreUserInputEvents_KeyPress_EventHandler KeyPress;

        event IInstrumentCoreUserInputEvents_KeyUp_EventHandler KeyUp;

        event IInstrumentCoreUserInputEvents_MouseClick_EventHandler MouseClick;

        event IInstrumentCoreUserInputEvents_MouseDoubleClick_EventHandler MouseDoubleClick;

        event IInstrumentCoreUserInputEvents_MouseDown_EventHandler MouseDown;

        event IInstrumentCoreUserInputEvents_MouseEnter_EventHandler MouseEnter;

        event IInstrumentCoreUserInputEvents_MouseHover_EventHandler MouseHover;

        event IInstrumentCoreUserInputEvents_MouseLeave_EventHandler MouseLeave;

        event IInstrumentCoreUserInputEvents_MouseMove_EventHandler MouseMove;

        event IInstrumentCoreUserInputEvents_MouseUp_EventHandler MouseUp;

        event IInstrumentCoreUserInputEvents_MouseWheel_EventHandler MouseWheel;
    }
}
