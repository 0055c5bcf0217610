// Stand-in for the host framework: colour extension methods in the host's global namespace
// Visualization.ExtensionMethods (OLE colour = int 0x00BBGGRR).
using System.Drawing;

namespace Visualization.ExtensionMethods
{
    public static class ColorExtensions
    {
        public static int ConvertColorToOBGR(this Color color)
        {
            return torneTec.Visualization.ConversionHelper.ConvertColorToOBGR(color);
        }

        public static Color ConvertOBGRToColor(this int oleColor)
        {
            return torneTec.Visualization.ConversionHelper.ConvertOBGRToColor(oleColor);
        }
    }
}
