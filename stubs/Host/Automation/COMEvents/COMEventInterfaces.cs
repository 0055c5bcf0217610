// Stand-in for the host framework: the COM source interfaces of the base instrument's events
// (one method per event, with the signature of its delegate).
using System.Runtime.InteropServices;

namespace torneTec.Visualization.Automation.COMEvents
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViConnectableInstrumentEvents
    {
        void ConnectionAdded(object sender, object connection);

        void ConnectionAdding(object sender, object connection);

        void ConnectionDeleted(object sender, object connection);

        void ConnectionDeleting(object sender, object connection);

        void ValidStateChanged(object sender, bool isValid);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViInstrumentCoreEvents
    {
        void CustomPropertyChanged(object sender, string propertyName);

        void Deleting(object sender);

        void SelectionStateChanged(object sender, bool isSelected);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViInstrumentCoreUserInputEvents
    {
        void KeyDown(object sender, int keyCode, int shift);

        void KeyPress(object sender, int keyAscii);

        void KeyUp(object sender, int keyCode, int shift);

        void MouseClick(object sender, int button, int shift, int x, int y);

        void MouseDoubleClick(object sender, int button, int shift, int x, int y);

        void MouseDown(object sender, int button, int shift, int x, int y);

        void MouseEnter(object sender);

        void MouseHover(object sender);

        void MouseLeave(object sender);

        void MouseMove(object sender, int button, int shift, int x, int y);

        void MouseUp(object sender, int button, int shift, int x, int y);

        void MouseWheel(object sender, int delta, int shift, int x, int y);
    }
}
