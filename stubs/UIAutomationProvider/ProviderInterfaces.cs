// Stand-in for UI Automation (UIAutomationProvider, which Mono lacks): the provider interfaces.
namespace System.Windows.Automation.Provider
{
    public interface IRawElementProviderSimple
    {
        ProviderOptions ProviderOptions { get; }

        IRawElementProviderSimple HostRawElementProvider { get; }

        object GetPatternProvider(int patternId);

        object GetPropertyValue(int propertyId);
    }

    public interface IRawElementProviderFragment : IRawElementProviderSimple
    {
        Rect BoundingRectangle { get; }

        IRawElementProviderFragmentRoot FragmentRoot { get; }

        IRawElementProviderSimple[] GetEmbeddedFragmentRoots();

        int[] GetRuntimeId();

        IRawElementProviderFragment Navigate(NavigateDirection direction);

        void SetFocus();
    }

    public interface IRawElementProviderFragmentRoot : IRawElementProviderFragment
    {
        IRawElementProviderFragment ElementProviderFromPoint(double x, double y);

        IRawElementProviderFragment GetFocus();
    }

    public interface IValueProvider
    {
        bool IsReadOnly { get; }

        string Value { get; }

        void SetValue(string value);
    }
}
