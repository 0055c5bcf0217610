// Stand-in for the host framework: marks the scope of an automation client call.
using System;

namespace torneTec.Common.Automation
{
    /// <summary>
    /// While a flag created with automationClientCall = true is alive (not disposed),
    /// <see cref="IsAutomated"/> answers true on that thread. Flags nest.
    /// </summary>
    public sealed class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static int automatedDepth;

        private bool counted;

        public AutomationFlag(bool automationClientCall)
        {
            if (automationClientCall)
            {
                automatedDepth++;
                this.counted = true;
            }
        }

        public static bool IsAutomated
        {
            get { return automatedDepth > 0; }
        }

        public void Dispose()
        {
            if (this.counted)
            {
                this.counted = false;
                automatedDepth--;
            }
        }
    }
}
