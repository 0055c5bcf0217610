// Stand-in for UI Automation (UIAutomationProvider, which Mono lacks): provider options and navigation directions.
namespace System.Windows.Automation.Provider
{
    [Flags]
    public enum ProviderOptions
    {
        ClientSideProvider = 0x1,
        ServerSideProvider = 0x2,
        NonClientAreaProvider = 0x4,
        OverrideProvider = 0x8,
        ProviderOwnsSetFocus = 0x10,
        UseComThreading = 0x20,
    }

    public enum NavigateDirection
    {
        Parent = 0,
        NextSibling = 1,
        PreviousSibling = 2,
        FirstChild = 3,
        LastChild = 4,
    }
}
