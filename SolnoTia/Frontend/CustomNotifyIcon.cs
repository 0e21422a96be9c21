using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RensaRix.Shared;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Tray icon of the UI. NotifyIcon is sealed, so this component wraps one and adds what the UI
    /// needs beyond it: IsDisposed, and balloon tips that show the UI's own coloured icon.
    /// </summary>
    public class CustomNotifyIcon : Component
    {
        private const int NIM_MODIFY = 0x00000001;
        private const int NIF_INFO = 0x00000010;
        private const int NIIF_USER = 0x00000004;
        private const int NIIF_LARGE_ICON = 0x00000020;

        private NotifyIcon p_NotifyIcon;
        private bool p_IsDisposed;

        public event EventHandler BalloonTipClicked;
        public event EventHandler BalloonTipClosed;
        public event MouseEventHandler MouseClick;

        public ContextMenu ContextMenu
        {
            get
            {
                return p_NotifyIcon.ContextMenu;
            }
            set
            {
                p_NotifyIcon.ContextMenu = value;
            }
        }

        public Icon Icon
        {
            get
            {
                return p_NotifyIcon.Icon;
            }
            set
            {
                p_NotifyIcon.Icon = value;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return p_IsDisposed;
            }
        }

        public object Tag
        {
            get
            {
                return p_NotifyIcon.Tag;
            }
            set
            {
                p_NotifyIcon.Tag = value;
            }
        }

        public string Text
        {
            get
            {
                return p_NotifyIcon.Text;
            }
            set
            {
                p_NotifyIcon.Text = value;
            }
        }

        public bool Visible
        {
            get
            {
                return p_NotifyIcon.Visible;
            }
            set
            {
                p_NotifyIcon.Visible = value;
            }
        }

        public CustomNotifyIcon()
        {
            p_NotifyIcon = new NotifyIcon();
            p_NotifyIcon.BalloonTipClicked += p_NotifyIcon_BalloonTipClicked;
            p_NotifyIcon.BalloonTipClosed += p_NotifyIcon_BalloonTipClosed;
            p_NotifyIcon.MouseClick += p_NotifyIcon_MouseClick;
        }

        /// <summary>
        /// Shows a balloon tip with the given icon. On Windows the icon is handed to the shell as
        /// the balloon's own (large) icon for the tray icon the wrapped NotifyIcon added; elsewhere
        /// the balloon shows without an icon.
        /// </summary>
        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, Icon icon)
        {
            if (Platform.IsWindows && icon != null)
            {
                // The wrapped NotifyIcon keeps its tray window and icon id private; the shell needs
                // both to address the icon it added.
                NativeWindow window = (NativeWindow)typeof(NotifyIcon).GetField("window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_NotifyIcon);
                int id = (int)typeof(NotifyIcon).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_NotifyIcon);

                NOTIFYICONDATA data = new NOTIFYICONDATA();
                data.cbSize = Marshal.SizeOf(typeof(NOTIFYICONDATA));
                data.hWnd = window.Handle;
                data.uID = id;
                data.uFlags = NIF_INFO;
                data.uTimeoutOrVersion = timeout;
                data.szInfoTitle = tipTitle;
                data.szInfo = tipText;
                data.dwInfoFlags = NIIF_USER | NIIF_LARGE_ICON;
                data.hBalloonIcon = icon.Handle;
                Shell_NotifyIcon(NIM_MODIFY, ref data);
            }
            else
            {
                p_NotifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, ToolTipIcon.None);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !p_IsDisposed)
            {
                p_NotifyIcon.Dispose();
                p_IsDisposed = true;
            }

            base.Dispose(disposing);
        }

        private void p_NotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            BalloonTipClicked?.Invoke(this, e);
        }

        private void p_NotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            BalloonTipClosed?.Invoke(this, e);
        }

        private void p_NotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            MouseClick?.Invoke(this, e);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NOTIFYICONDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public int uFlags;
            public int uCallbackMessage;
            public IntPtr hIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szTip;
            public int dwState;
            public int dwStateMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szInfo;
            public int uTimeoutOrVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szInfoTitle;
            public int dwInfoFlags;
            public Guid guidItem;
            public IntPtr hBalloonIcon;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "Shell_NotifyIconW")]
        private static extern bool Shell_NotifyIcon(int dwMessage, ref NOTIFYICONDATA lpData);
    }
}
