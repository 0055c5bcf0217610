/*
 * Lets an implementer exclude its own area from a Graphics clip region.
 */
using System.Drawing;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IClipRegionProvider
    {
        void ExcludeClipRegion(Graphics g);
    }
}
