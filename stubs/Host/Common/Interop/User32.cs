// Stand-in for the host framework: the Win32 user32 calls the project makes. Under Mono there is
// no Win32 message queue, so messages are delivered to the WinForms Control owning the handle.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace torneTec.Common.Interop.Win32Native
{
    public static class User32
    {
        public struct POINT
        {
            public int X;
            public int Y;
        }

        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public POINT pt;
        }

        private static readonly MethodInfo WndProcMethod =
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Message).MakeByRefType() }, null);

        /// <summary>Delivers the message to the control owning hWnd and returns its result.</summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return IntPtr.Zero;
            }

            object[] args = { Message.Create(hWnd, msg, wParam, lParam) };
            WndProcMethod.Invoke(control, args);
            return ((Message)args[0]).Result;
        }

        /// <summary>True when hWnd is a descendant window of hWndParent.</summary>
        public static bool IsChild(IntPtr hWndParent, IntPtr hWnd)
        {
            Control parent = Control.FromHandle(hWndParent);
            Control child = Control.FromHandle(hWnd);
            if (parent == null || child == null)
            {
                return false;
            }

            for (Control c = child.Parent; c != null; c = c.Parent)
            {
                if (c == parent)
                {
                    return true;
                }
            }

            return false;
        }

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_CHAR = 0x0102;

        /// <summary>
        /// For a key-down message of a character key, sends the matching WM_CHAR to the same window
        /// after the key-down has been dispatched (as Win32 posts it to the queue).
        /// </summary>
        public static bool TranslateMessage(ref MSG msg)
        {
            if (msg.message != WM_KEYDOWN)
            {
                return false;
            }

            char c = KeyToChar((Keys)(int)msg.wParam, (Control.ModifierKeys & Keys.Shift) != 0, (Control.ModifierKeys & Keys.Control) != 0);
            Control control = Control.FromHandle(msg.hwnd);
            if (c == '\0' || control == null)
            {
                return false;
            }

            IntPtr hwnd = msg.hwnd;
            IntPtr lParam = msg.lParam;
            control.BeginInvoke((Action)(() => SendMessage(hwnd, WM_CHAR, (IntPtr)c, lParam)));
            return true;
        }

        private static char KeyToChar(Keys key, bool shift, bool control)
        {
            if (key >= Keys.A && key <= Keys.Z)
            {
                // Ctrl+A .. Ctrl+Z give the control characters 1 .. 26.
                char letter = (char)((control ? 1 : 'a') + (key - Keys.A));
                return shift ? char.ToUpperInvariant(letter) : letter;
            }
            if (key >= Keys.D0 && key <= Keys.D9 && !shift)
            {
                return (char)('0' + (key - Keys.D0));
            }
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
            {
                return (char)('0' + (key - Keys.NumPad0));
            }
            switch (key)
            {
                case Keys.Subtract:
                case Keys.OemMinus:
                    return '-';
                case Keys.Decimal:
                case Keys.OemPeriod:
                    return '.';
                case Keys.Oemcomma:
                    return ',';
                case Keys.Space:
                    return ' ';
                case Keys.Back:
                    return '\b';
                case Keys.Return:
                    return '\r';
                default:
                    return '\0';
            }
        }

        /// <summary>Delivers the message to the control owning its window.</summary>
        public static IntPtr DispatchMessage(ref MSG msg)
        {
            return SendMessage(msg.hwnd, (int)msg.message, msg.wParam, msg.lParam);
        }
    }
}
