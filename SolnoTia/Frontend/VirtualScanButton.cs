using System;
using System.Drawing;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	/// <summary>
	/// The large scan graphic of the scan panel. It plays one frame sequence at a time
	/// ("Scan_Intro", "Scan_Loop", "Scan_Green" with the frame number appended), each frame
	/// stretched over the bounds.
	/// </summary>
	public class VirtualScanButton : VirtualAnimatedControl
	{
		public VirtualScanButton() :
			base()
		{
		}


		public override void Draw(Graphics g, Point offset)
		{
			try
			{
				if (!Visible || Bounds.IsEmpty || Image == null)
				{
					return;
				}

				Global.DrawImage(g, Image, new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height), Color.White, Enabled ? 1 : 0.25f, 0, 0);
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}
	}
}
