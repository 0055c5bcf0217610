// Stand-in for the host framework: the icon of an instrument type (named by InstrumentAttributes.Icon).
using System.Drawing;

namespace torneTec.Visualization.Instruments
{
    public class InstrumentIcon
    {
        public InstrumentIcon(Icon icon)
        {
            this.Icon = icon;
        }

        public Icon Icon { get; }

        public Bitmap ToBitmap()
        {
            return this.Icon?.ToBitmap();
        }
    }
}
