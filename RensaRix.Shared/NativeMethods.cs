using System;
using System.Runtime.InteropServices;

namespace RensaRix.Shared
{
	/// <summary>
	/// Calls into the Linux desktop (Xlib) for what WinForms on Mono leaves out.
	/// </summary>
	public static class NativeMethods
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct XClassHint
		{
			[MarshalAs(UnmanagedType.LPStr)]
			public string res_name;
			[MarshalAs(UnmanagedType.LPStr)]
			public string res_class;
		}

		[DllImport("libX11.so.6")]
		private static extern IntPtr XOpenDisplay(IntPtr displayName);

		[DllImport("libX11.so.6")]
		private static extern int XCloseDisplay(IntPtr display);

		[DllImport("libX11.so.6")]
		private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children,
			out int childCount);

		[DllImport("libX11.so.6")]
		private static extern int XFree(IntPtr data);

		[DllImport("libX11.so.6")]
		private static extern int XSetClassHint(IntPtr display, IntPtr window, ref XClassHint classHint);

		/// <summary>
		/// Sets the X11 WM_CLASS (instance and class name) of a form's window, by which the desktop groups its
		/// windows and finds its icon. On Mono a form's Handle is its client window; WM_CLASS belongs on the
		/// top-level window that holds it, its parent.
		/// </summary>
		public static void SetWmClass(string name, string className, IntPtr handle)
		{
			var display = XOpenDisplay(IntPtr.Zero);

			if (display == IntPtr.Zero)
				return;

			try
			{
				if (XQueryTree(display, handle, out var root, out var parent, out var children, out var childCount) != 0)
				{
					if (children != IntPtr.Zero)
						XFree(children);

					var classHint = new XClassHint { res_name = name, res_class = className };

					XSetClassHint(display, parent != root ? parent : handle, ref classHint);
				}
			}
			finally
			{
				XCloseDisplay(display);
			}
		}
	}
}
