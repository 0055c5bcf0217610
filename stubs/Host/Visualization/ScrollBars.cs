// Stand-in for the host framework: the scroll bars the host's instruments use.
using System.Windows.Forms;

namespace torneTec.Visualization
{
    public class HorizontalScrollBar : HScrollBar
    {
    }

    public class VerticalScrollBar : VScrollBar
    {
    }
}
