// Stand-in for the host framework: links a class or property to its help topic.
using System;

namespace torneTec.Visualization
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int helpID)
        {
            this.HelpID = helpID;
        }

        public HelpIDAttribute(string helpKeyword)
        {
            this.HelpKeyword = helpKeyword;
        }

        public int HelpID { get; }

        public string HelpKeyword { get; }
    }
}
