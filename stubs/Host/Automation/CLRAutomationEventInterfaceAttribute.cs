// Stand-in for the host framework: names the CLR event interface an instrument offers to automation.
using System;

namespace torneTec.Visualization.Automation
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class CLRAutomationEventInterfaceAttribute : Attribute
    {
        public CLRAutomationEventInterfaceAttribute(Type eventInterface)
        {
            EventInterface = eventInterface;
        }

        public Type EventInterface { get; }
    }
}
