using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Global hot-keys of the UI (Ctrl+Shift+letter, see p_KeyboardHook_HotKeyPressed). On Windows
    /// they are registered with the system for the UI's handle and arrive as WM_HOTKEY; on Linux
    /// they are read from the key presses the UI's window receives while it has keyboard focus.
    /// Nothing is installed while the HotKeys setting is off.
    /// </summary>
    public class KeyboardHook : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_HOTKEY = 0x0312;

        // Ctrl-Shift-V/S/D/L: VPN, A/M/R: antivirus, Y/C/P/O: account and program, G/X/F/T: logout,
        // exit, feedback, troubleshoot.
        private static readonly Keys[] p_Keys = { Keys.V, Keys.S, Keys.D, Keys.L, Keys.A, Keys.M, Keys.R, Keys.Y, Keys.C, Keys.P, Keys.O, Keys.G, Keys.X, Keys.F, Keys.T };

        private List<HotKey> p_HotKeys; // Installed hot-keys; the index is the id registered with the system.
        private IntPtr p_Handle;        // Handle the hot-keys are installed on.

        public event HotKeyEventHandler HotKeyPressed;

        public KeyboardHook()
        {
            p_HotKeys = new List<HotKey>();
            p_Handle = IntPtr.Zero;
        }

        public void Install(IntPtr handle)
        {
            Uninstall(p_Handle);

            if (!Settings.Default.HotKeys)
            {
                return;
            }

            p_Handle = handle;

            if (Platform.IsLinux)
            {
                Application.AddMessageFilter(this);
            }

            foreach (Keys key in p_Keys)
            {
                HotKey hotKey = new HotKey(ModifierKeys.Ctrl, ModifierKeys.Shift, key);

                if (Platform.IsWindows)
                {
                    // A combination another program already holds is skipped; its id stays unused.
                    RegisterHotKey(handle, p_HotKeys.Count, (uint)(hotKey.Modifier1 | hotKey.Modifier2), (uint)hotKey.Key);
                }

                p_HotKeys.Add(hotKey);
            }
        }

        public void Uninstall(IntPtr handle)
        {
            if (Platform.IsWindows && handle != IntPtr.Zero)
            {
                for (int id = 0; id < p_HotKeys.Count; id++)
                {
                    UnregisterHotKey(handle, id);
                }
            }

            Application.RemoveMessageFilter(this);
            p_HotKeys.Clear();
            p_Handle = IntPtr.Zero;
        }

        /// <summary>
        /// On Linux a key press goes to the focused control, mostly one of the UI's panels, not to the
        /// UI itself: the key presses of the UI and of every control inside it are looked at here first.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            Control owner = Control.FromHandle(p_Handle);
            Control control = Control.FromHandle(m.HWnd);

            return m.Msg == WM_KEYDOWN && owner != null && control != null && (control == owner || owner.Contains(control)) && WndProc(ref m) == 0;
        }

        /// <summary>
        /// Installs the hot-keys again on the given handle, applying the HotKeys setting.
        /// </summary>
        public void Refresh(IntPtr handle)
        {
            Install(handle);
        }

        /// <summary>
        /// Takes the messages the UI does not handle itself. Returns 0 (WM_NULL) for a message that
        /// was a hot-key, so the caller passes nothing on; any other message comes back unchanged.
        /// </summary>
        public int WndProc(ref Message m)
        {
            HotKey hotKey = null;

            if (m.Msg == WM_HOTKEY)
            {
                int id = m.WParam.ToInt32();

                if (id >= 0 && id < p_HotKeys.Count)
                {
                    hotKey = p_HotKeys[id];
                }
            }
            else if (m.Msg == WM_KEYDOWN && Platform.IsLinux && Control.ModifierKeys == (Keys.Control | Keys.Shift))
            {
                Keys key = (Keys)m.WParam.ToInt32() & Keys.KeyCode;
                hotKey = p_HotKeys.Find(h => h.Key == key);
            }

            if (hotKey == null)
            {
                return m.Msg;
            }

            HotKeyPressed?.Invoke(this, new HotKeyEventArgs(hotKey));
            return 0;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
