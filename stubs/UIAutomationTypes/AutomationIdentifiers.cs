// Stand-in for UI Automation (UIAutomationTypes, which Mono lacks): the identifiers the providers answer by id.
namespace System.Windows.Automation
{
    public class AutomationIdentifier
    {
        internal AutomationIdentifier(int id, string programmaticName)
        {
            Id = id;
            ProgrammaticName = programmaticName;
        }

        public int Id { get; }

        public string ProgrammaticName { get; }
    }

    public class AutomationProperty : AutomationIdentifier
    {
        internal AutomationProperty(int id, string programmaticName)
            : base(id, programmaticName)
        {
        }
    }

    /// <summary>
    /// Only Custom is defined in this stub; the UIAutomationTypes ControlType class also has a
    /// static field for each other control type, such as Button.
    /// </summary>
    public class ControlType : AutomationIdentifier
    {
        public static readonly ControlType Custom = new ControlType(50025, "ControlType.Custom");

        internal ControlType(int id, string programmaticName)
            : base(id, programmaticName)
        {
        }
    }

    public static class AutomationElementIdentifiers
    {
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty(30003, "AutomationElementIdentifiers.ControlTypeProperty");

        public static readonly AutomationProperty NameProperty = new AutomationProperty(30005, "AutomationElementIdentifiers.NameProperty");

        public static readonly AutomationProperty AutomationIdProperty = new AutomationProperty(30011, "AutomationElementIdentifiers.AutomationIdProperty");

        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty(30012, "AutomationElementIdentifiers.ClassNameProperty");

        public static readonly AutomationProperty NativeWindowHandleProperty = new AutomationProperty(30020, "AutomationElementIdentifiers.NativeWindowHandleProperty");
    }
}
