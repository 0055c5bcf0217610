/*
 * Exposes an internal top offset and the current size, and accepts height and width separately.
 */
using System.Drawing;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    public interface IRequiredExtentReceiver
    {
        int InternalTop { get; }
        Size Size { get; }

        void SetHeight(int value);
        void SetWidth(int value);
    }
}
