/*
 * Receives raw window messages as commands and is told when focus is lost.
 */
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    public interface IKeyboardInputReceiver
    {
        void HandleCommand(Message m);

        void KillFocus();
    }
}
