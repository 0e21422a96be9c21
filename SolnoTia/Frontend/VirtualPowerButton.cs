using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	/// <summary>
	/// The round connect button. It plays two frame sequences in step: the ring ("Loader_{n}")
	/// in Image and the power symbol ("Power_{n}") in Image2, both stretched over the bounds.
	/// With Colorize set the frames are tinted with ForeColor, which the UI blends from one state
	/// colour to the next.
	/// </summary>
	public class VirtualPowerButton : VirtualAnimatedControl
	{
		private bool p_Colorize;

		public VirtualPowerButton() :
			base()
		{
			try
			{
				p_Colorize = false;
				// The hover glow reaches 12 pixels past the bounds, so repaints cover that much.
				Padding = new Padding(12);
			}
			catch
			{
			}
		}


		public bool Colorize
		{
			get
			{
				return p_Colorize;
			}
			set
			{
				if (!p_Colorize.Equals(value))
				{
					p_Colorize = value;
					Invalidate();
				}
			}
		}


		public override void Draw(Graphics g, Point offset)
		{
			try
			{
				if (!Visible || Bounds.IsEmpty)
				{
					return;
				}

				Rectangle b = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
				// White leaves a frame's own colours as they are.
				Color tint = p_Colorize ? ForeColor : Color.White;
				float alpha = 1;

				if (!Enabled)
				{
					alpha = 0.25f;
				}
				else if (IsMouseDown || IsMouseOver)
				{
					// A round glow in the state colour, fading to nothing at its rim, marks the
					// button under the pointer; the press makes it stronger.
					using (GraphicsPath path = new GraphicsPath())
					{
						path.AddEllipse(new Rectangle(b.X - 12, b.Y - 12, b.Width + 24, b.Height + 24));

						using (PathGradientBrush brush = new PathGradientBrush(path))
						{
							brush.CenterColor = Color.FromArgb(IsMouseDown ? 120 : 70, ForeColor);
							brush.SurroundColors = new Color[] { Color.FromArgb(0, ForeColor) };

							g.FillPath(brush, path);
						}
					}
				}

				if (Image != null)
				{
					Global.DrawImage(g, Image, b, tint, alpha, 0, 0);
				}

				if (Image2 != null)
				{
					Global.DrawImage(g, Image2, b, tint, alpha, 0, 0);
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}
	}
}
