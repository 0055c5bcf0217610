// Stand-in for the host framework: display format change notification.
namespace torneTec.Common.Automation
{
    /// <summary>The display format of a value (the project names the type only).</summary>
    public enum DisplayFormatMode
    {
    }

    public delegate void DisplayFormatChangedEventHandler(DisplayFormatMode newMode);

    public interface IDisplayFormatEvents
    {
        event DisplayFormatChangedEventHandler DisplayFormatChanged;
    }
}
