/*
 * Watches the messages that the program's own message loop pumps, through an IMessageFilter added
 * to Application. Mouse moves become the static Mouse event, and key presses become KeyDown and
 * KeyUp. Install chooses which kinds are reported. The filter reads the static events at each
 * message, so handlers can be added and removed later. A key handler that returns true drops the
 * message before any window sees it.
 */
using System;
using System.Windows.Forms;

namespace Player
{
    /// <summary>
    /// Returns true when the key is handled and goes no further.
    /// </summary>
    public delegate bool HookKeyEventHandler(object sender, KeyEventArgs e);

    /// <summary>
    /// Reports the mouse moves and key presses that reach the program's windows, through a
    /// message filter, with the mouse position in screen coordinates.
    /// </summary>
    public static class Hook
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;
        private const int WM_SYSKEYUP = 0x105;
        private const int WM_MOUSEMOVE = 0x200;
        /// <summary>
        /// Internal, and the tests reach it to feed messages in and to remove it.
        /// </summary>
        internal static IMessageFilter filter;
        public static event MouseEventHandler Mouse;
        public static event HookKeyEventHandler KeyDown;
        public static event HookKeyEventHandler KeyUp;

        public static void Install(bool mouse, bool keyboard)
        {
            filter = new Filter(mouse, keyboard);
            Application.AddMessageFilter(filter);
        }

        private class Filter : IMessageFilter
        {
            private bool mouse;
            private bool keyboard;
            public Filter(bool mouse, bool keyboard)
            {
                this.mouse = mouse;
                this.keyboard = keyboard;
            }

            public bool PreFilterMessage(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_MOUSEMOVE:
                        // The position comes from Control.MousePosition, in screen coordinates,
                        // not from the message, and the pressed buttons are read live.
                        if (mouse && Mouse != null)
                            Mouse(null, new MouseEventArgs(Control.MouseButtons, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                        break;
                    case WM_KEYDOWN:
                    case WM_SYSKEYDOWN:
                        // WParam holds only the virtual-key code, so the KeyEventArgs carries no
                        // modifier bits.
                        if (keyboard && KeyDown != null) return KeyDown(null, new KeyEventArgs((Keys)m.WParam.ToInt32()));
                        break;
                    case WM_KEYUP:
                    case WM_SYSKEYUP:
                        if (keyboard && KeyUp != null) return KeyUp(null, new KeyEventArgs((Keys)m.WParam.ToInt32()));
                        break;
                }
                return false;
            }
        }
    }
}
