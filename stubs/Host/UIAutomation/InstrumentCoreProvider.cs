// Stand-in for the host framework: base of the provider an instrument gives the layout's UI Automation tree.
using Behaviors;

namespace torneTec.Visualization.UIAutomation
{
    public abstract class InstrumentCoreProvider : BaseProvider
    {
    }
}
