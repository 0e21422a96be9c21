using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RensaRix.Shared;

namespace uninst
{
	/// <summary>
	/// Relabels the Yes and No buttons of the message boxes shown after Register. On Windows a
	/// WH_CALLWNDPROCRET hook on this thread sets the texts when a dialog gets WM_INITDIALOG; on
	/// Linux the message box is a Mono form, relabelled from Application.Idle while it is open.
	/// </summary>
	internal static class MessageBoxManager
	{
		private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

		[StructLayout(LayoutKind.Sequential)]
		private struct CWPRETSTRUCT
		{
			public IntPtr lResult;
			public IntPtr lParam;
			public IntPtr wParam;
			public uint message;
			public IntPtr hwnd;
		}

		private const int WH_CALLWNDPROCRET = 12;
		private const int WM_INITDIALOG = 0x0110;
		private const int IDYES = 6;
		private const int IDNO = 7;

		[DllImport("user32.dll")]
		private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		private static extern bool SetDlgItemText(IntPtr hDlg, int nIDDlgItem, string lpString);

		[DllImport("kernel32.dll")]
		private static extern int GetCurrentThreadId();

		private static HookProc p_HookProc = new HookProc(MessageBoxHookProc);
		private static IntPtr p_Hook = IntPtr.Zero;

		public static string Yes = "&Yes";
		public static string No = "&No";

		public static void Register()
		{
			if (Platform.IsWindows)
			{
				if (p_Hook == IntPtr.Zero)
				{
					p_Hook = SetWindowsHookEx(WH_CALLWNDPROCRET, p_HookProc, IntPtr.Zero, GetCurrentThreadId());
				}
				return;
			}
			Application.Idle -= Application_Idle;
			Application.Idle += Application_Idle;
		}

		private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode >= 0)
			{
				CWPRETSTRUCT msg = (CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
				if (msg.message == WM_INITDIALOG)
				{
					SetDlgItemText(msg.hwnd, IDYES, Yes);
					SetDlgItemText(msg.hwnd, IDNO, No);
				}
			}
			return CallNextHookEx(p_Hook, nCode, wParam, lParam);
		}

		private static void Application_Idle(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms)
			{
				foreach (Control control in form.Controls)
				{
					if (control is Button && control.Text.Replace("&", "") == "Yes")
					{
						control.Text = Yes;
					}
					else if (control is Button && control.Text.Replace("&", "") == "No")
					{
						control.Text = No;
					}
				}
			}
		}
	}
}
