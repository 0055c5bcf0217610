// Stand-in for the host framework: display format change notification.
namespace torneTec.Common.Automation
{
    /// <summary>The number base in which a value is displayed.</summary>
    public enum DisplayFormatMode
    {
        Decimal,
        Hexadecimal,
        Binary,
    }

    public delegate void DisplayFormatChangedEventHandler(DisplayFormatMode newMode);

    public interface IDisplayFormatEvents
    {
        event DisplayFormatChangedEventHandler DisplayFormatChanged;
    }
}
