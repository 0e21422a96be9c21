using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RensaRix.Shared
{
	/// <summary>
	/// The Windows calls, messages and values the programs use: window messages between the launcher and the UI,
	/// the launcher's frame painting, the UI's list views, menus and cursor, and the service control manager calls
	/// of the WireGuard tunnel service. Values are the ones the Windows headers give.
	/// </summary>
	public static class Win32
	{
		#region Constants

		public const int WM_USER = 0x0400;
		public const int WM_VSCROLL = 0x0115;

		public const int LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1000 + 54;
		public const int LVS_EX_DOUBLEBUFFER = 0x00010000;

		public const int ERROR_SERVICE_MARKED_FOR_DELETE = 1072;

		/// <summary>
		/// The messages the launcher and the UI send each other start at WM_USER.
		/// </summary>
		public static class UI
		{
			public const int WM_USER = Win32.WM_USER;
		}

		#endregion

		#region Enums

		/// <summary>
		/// The launcher's own title bar buttons, under the mouse or pressed.
		/// </summary>
		public enum ButtonValues
		{
			None,
			MenuButtonOver,
			MenuButtonDown,
			HelpButtonOver,
			HelpButtonDown,
			MinimizeButtonOver,
			MinimizeButtonDown,
			MaximizeButtonOver,
			MaximizeButtonDown,
			CloseButtonOver,
			CloseButtonDown
		}

		public enum DWMWINDOWATTRIBUTE : uint
		{
			AllowNCPaint = 4,
			CaptionColor = 35,
			TextColor = 36
		}

		public enum HitTestValues
		{
			HTNOWHERE = 0,
			HTMINBUTTON = 8,
			HTMAXBUTTON = 9,
			HTOBJECT = 19,
			HTCLOSE = 20,
			HTHELP = 21
		}

		[Flags]
		public enum RedrawWindowFlags : uint
		{
			Invalidate = 0x0001,
			UpdateNow = 0x0100,
			Frame = 0x0400
		}

		public enum SystemMetric
		{
			SM_CXSMSIZE = 52,
			SM_CYSMSIZE = 53
		}

		[Flags]
		public enum ScmAccessRights : uint
		{
			AllAccess = 0xF003F
		}

		[Flags]
		public enum ServiceAccessRights : uint
		{
			AllAccess = 0xF01FF
		}

		public enum ServiceConfigType : uint
		{
			Description = 1,
			SidInfo = 5
		}

		public enum ServiceControl : uint
		{
			Stop = 0x00000001
		}

		public enum ServiceError : uint
		{
			Normal = 0x00000001
		}

		public enum ServiceSidType : uint
		{
			Unrestricted = 0x00000001
		}

		public enum ServiceStartType : uint
		{
			Demand = 0x00000003
		}

		public enum ServiceState : uint
		{
			Stopped = 0x00000001
		}

		[Flags]
		public enum ServiceType : uint
		{
			Win32OwnProcess = 0x00000010
		}

		#endregion

		#region Structures

		[StructLayout(LayoutKind.Sequential)]
		public struct COLORREF
		{
			public uint ColorDWORD;

			public COLORREF(byte r, byte g, byte b)
			{
				this.ColorDWORD = r | ((uint)g << 8) | ((uint)b << 16);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int X;
			public int Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ServiceDescription
		{
			public string lpDescription;
		}

		[StructLayout(LayoutKind.Sequential)]
		public class ServiceStatus
		{
			public ServiceType dwServiceType;
			public ServiceState dwCurrentState;
			public uint dwControlsAccepted;
			public uint dwWin32ExitCode;
			public uint dwServiceSpecificExitCode;
			public uint dwCheckPoint;
			public uint dwWaitHint;
		}

		#endregion

		#region Window messages

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Ansi)]
		private static extern IntPtr SendMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Ansi)]
		private static extern IntPtr SendMessageNative(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

		[DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
		private static extern IntPtr GetForegroundWindowNative();

		/// <summary>
		/// Sends a message to a window and waits until its window procedure has handled it. On Linux there is no
		/// user32: a window of this process gets the message in its control's WndProc, on the control's thread.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			if (Platform.IsLinux)
			{
				var control = Control.FromHandle(hWnd);

				if (control == null)
					return IntPtr.Zero;

				var message = Message.Create(hWnd, msg, wParam, lParam);
				var arguments = new object[] { message };
				var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

				if (control.InvokeRequired)
					control.Invoke(new Action(() => wndProc.Invoke(control, arguments)));
				else
					wndProc.Invoke(control, arguments);

				return ((Message)arguments[0]).Result;
			}

			return SendMessageNative(hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// Sends a message whose lParam is a string, as an ANSI string the receiver reads with
		/// Marshal.PtrToStringAnsi; the string lives until the receiver has handled the message.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam)
		{
			if (Platform.IsLinux)
			{
				var text = Marshal.StringToHGlobalAnsi(lParam);

				try
				{
					return SendMessage(hWnd, msg, wParam, text);
				}
				finally
				{
					Marshal.FreeHGlobal(text);
				}
			}

			return SendMessageNative(hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// The window the user works in. On Linux, the active form of this process, or zero when another program
		/// has the focus.
		/// </summary>
		public static IntPtr GetForegroundWindow()
		{
			if (Platform.IsLinux)
				return Form.ActiveForm != null ? Form.ActiveForm.Handle : IntPtr.Zero;

			return GetForegroundWindowNative();
		}

		#endregion

		#region Windows, menus and cursor

		[DllImport("dwmapi.dll")]
		public static extern int DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE dwAttribute, ref COLORREF pvAttribute, int cbAttribute);

		[DllImport("dwmapi.dll")]
		public static extern int DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE dwAttribute, ref int pvAttribute, int cbAttribute);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetCursorPos(out POINT lpPoint);

		[DllImport("user32.dll")]
		public static extern int GetSystemMetrics(SystemMetric smIndex);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

		[DllImport("user32.dll")]
		public static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, int dwExtraInfo);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, RedrawWindowFlags flags);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetCursorPos(int x, int y);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetMenuItemInfo(IntPtr hMenu, uint uItem, [MarshalAs(UnmanagedType.Bool)] bool fByPosition,
			[In] ref MENUITEMINFO lpmii);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

		#endregion

		#region Service control manager

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ChangeServiceConfig2(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceSidType lpInfo);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ChangeServiceConfig2(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceDescription lpInfo);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CloseServiceHandle(IntPtr hSCObject);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ControlService(IntPtr hService, ServiceControl dwControl, [Out] ServiceStatus lpServiceStatus);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName,
			ServiceAccessRights dwDesiredAccess, ServiceType dwServiceType, ServiceStartType dwStartType, ServiceError dwErrorControl,
			string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName,
			string lpPassword);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteService(IntPtr hService);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, ScmAccessRights dwDesiredAccess);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceAccessRights dwDesiredAccess);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool QueryServiceStatus(IntPtr hService, [Out] ServiceStatus lpServiceStatus);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool StartService(IntPtr hService, int dwNumServiceArgs, string[] lpServiceArgVectors);

		#endregion
	}

	/// <summary>
	/// A menu item's data for SetMenuItemInfo; the UI sets cbSize, fMask (MIIM_BITMAP) and hbmpItem.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct MENUITEMINFO
	{
		public uint cbSize;
		public uint fMask;
		public uint fType;
		public uint fState;
		public uint wID;
		public IntPtr hSubMenu;
		public IntPtr hbmpChecked;
		public IntPtr hbmpUnchecked;
		public IntPtr dwItemData;
		public string dwTypeData;
		public uint cch;
		public IntPtr hbmpItem;
	}
}
