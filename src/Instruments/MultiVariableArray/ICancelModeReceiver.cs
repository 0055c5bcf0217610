/*
 * Declares one cancel call that implementers provide for their current operation.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface ICancelModeReceiver
    {
        void CancelOperation();
    }
}
