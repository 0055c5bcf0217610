// Stand-in for UI Automation (UIAutomationProvider, which Mono lacks): there is no UI Automation core
// under Mono, so a window handle gets a small host provider and no provider is handed to a client.
namespace System.Windows.Automation.Provider
{
    public static class AutomationInteropProvider
    {
        /// <summary>
        /// First element of a runtime id that the UI Automation core completes for a fragment.
        /// </summary>
        public const int AppendRuntimeId = 3;

        public static IRawElementProviderSimple HostProviderFromHandle(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
            {
                throw new ArgumentException("Invalid window handle.", nameof(hwnd));
            }

            return new WindowHostProvider(hwnd);
        }

        public static IntPtr ReturnRawElementProvider(IntPtr hwnd, IntPtr wParam, IntPtr lParam, IRawElementProviderSimple el)
        {
            if (el == null)
            {
                throw new ArgumentNullException(nameof(el));
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The host provider of a window: it answers the window handle and nothing else.
        /// </summary>
        private sealed class WindowHostProvider : IRawElementProviderSimple
        {
            private readonly IntPtr hwnd;

            public WindowHostProvider(IntPtr hwnd)
            {
                this.hwnd = hwnd;
            }

            public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

            public IRawElementProviderSimple HostRawElementProvider => null;

            public object GetPatternProvider(int patternId)
            {
                return null;
            }

            public object GetPropertyValue(int propertyId)
            {
                if (propertyId == AutomationElementIdentifiers.NativeWindowHandleProperty.Id)
                {
                    return unchecked((int)hwnd.ToInt64());
                }

                return null;
            }
        }
    }
}
