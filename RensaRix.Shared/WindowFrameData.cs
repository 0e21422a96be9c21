using System.Runtime.InteropServices;

namespace RensaRix.Shared
{
	/// <summary>
	/// The lParam of the WM_USER 103 message, marshalled to unmanaged memory by the sender and freed by the
	/// receiver. The launcher sends whether its window has the focus; the UI sends the frame's colours as ARGB.
	/// Both sides use this one layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WindowFrameData
	{
		public int BackgroundColor1;
		public int BackgroundColor2;
		public int FrameColor;
		public int TextColor;
		[MarshalAs(UnmanagedType.Bool)]
		public bool Focused;

		public WindowFrameData(bool focused)
		{
			this.BackgroundColor1 = 0;
			this.BackgroundColor2 = 0;
			this.FrameColor = 0;
			this.TextColor = 0;
			this.Focused = focused;
		}

		public WindowFrameData(int backgroundColor1, int backgroundColor2, int frameColor, int textColor)
		{
			this.BackgroundColor1 = backgroundColor1;
			this.BackgroundColor2 = backgroundColor2;
			this.FrameColor = frameColor;
			this.TextColor = textColor;
			this.Focused = false;
		}
	}
}
