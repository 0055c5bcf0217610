// Stand-in for the host framework: an instrument background that paints itself into the instrument's bounds.
using System.Drawing;

namespace torneTec.Visualization.Layouter
{
    public interface IBackground
    {
        void Paint(Graphics graphics, Rectangle bounds);
    }
}
