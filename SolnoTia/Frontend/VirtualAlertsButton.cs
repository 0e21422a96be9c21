/*
 * Draws an icon button with a numeric badge and an optional corner overlay image. Background and
 * icon tint take their alpha from a percent that is 0.66 by default, 0.33 when disabled and 1 when
 * pressed or hovered. The corner radius shrinks to 14 for buttons under 60 px tall. After the
 * background and icon, a badge showing Alerts is painted on the top-right corner when Alerts is
 * positive and DrawAlerts is set, and Overlay, when present, straddles the top-left corner.
 * Setting Alerts or Overlay invalidates the button and raises its change event.
 */
using System;
using System.Drawing;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	public class VirtualAlertsButton : VirtualButton
	{
		/// <summary>
		/// Count shown in the badge; zero or a negative value hides the badge.
		/// </summary>
		private int p_Alerts;
		private bool p_DrawAlerts;
		private System.Drawing.Bitmap p_Overlay;

		public event EventHandler AlertsChanged;
		public event EventHandler DrawAlertsChanged;
		public event EventHandler OverlayChanged;


		public int Alerts
		{
			get
			{
				return p_Alerts;
			}
			set
			{
				if (!p_Alerts.Equals(value))
				{
					p_Alerts = value;
					Invalidate();
					OnAlertsChanged(EventArgs.Empty);
				}
			}
		}
		public bool DrawAlerts
		{
			get
			{
				return p_DrawAlerts;
			}
			set
			{
				if (!p_DrawAlerts.Equals(value))
				{
					p_DrawAlerts = value;
					OnDrawAlertsChanged(EventArgs.Empty);
				}
			}
		}
		public System.Drawing.Bitmap Overlay
		{
			get
			{
				return p_Overlay;
			}
			set
			{
				if (p_Overlay == null || !p_Overlay.Equals(value))
				{
					p_Overlay = value;
					Invalidate();
					OnOverlayChanged(EventArgs.Empty);
				}
			}
		}


		public VirtualAlertsButton() :
			base()
		{
			try
			{
				p_Alerts = 0;
				p_DrawAlerts = true;
				p_Overlay = null;
			}
			catch
			{
			}
		}


		public override void Draw(Graphics g, Point offset)
		{
			try
			{
				if (!Visible ||
					Bounds.IsEmpty)
					return;
				float percent = 0.66f,
					radius = 28;
				Color backColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), BackColor),
					textColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), ForeColor);
				Rectangle rec = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
				// With radius 28 a button under 60 px tall could not hold the rounding, so 14 is
				// used instead.
				if (rec.Height < 60)
					radius = 14;
				if (!DrawBackground)
				{
					backColor = Color.Transparent;
				}
				if (!Enabled)
				{
					percent = 0.33f;
					if (DrawBackground)
					{
						backColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), BackColor);
					}
					else
					{
						backColor = Color.Transparent;
					}
					textColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), ForeColor);
				}
				// These checks are not chained to the disabled branch, so a pressed or hovered
				// disabled button takes these colors instead of the dimmed ones.
				if (IsMouseDown)
				{
					percent = 1;
					backColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), Global.Darken(BackColor, 10));
					textColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), Global.Darken(ForeColor, 25));
				}
				else if (IsMouseOver)
				{
					percent = 1;
					backColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), BackColor);
					textColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), ForeColor);
				}
				if (backColor.A > 0)
				{
					using (SolidBrush brushBackColor = new SolidBrush(backColor))
					{
						Global.FillRoundedRectangle(g, new RectangleF(rec.X, rec.Y, rec.Width - 1, rec.Height - 1), brushBackColor, radius);
					}
				}
				if (Image != null)
				{
					if (ScaleImage)
					{
						// The last argument is percent - 0.25: 0.41 idle, 0.08 disabled and 0.75
						// when pressed or hovered.
						Global.DrawImage(g, Image, new Rectangle(rec.X + Padding.Left, rec.Y + Padding.Top, rec.Width - Padding.Left - Padding.Right - 1, rec.Height - Padding.Top - Padding.Bottom - 1), textColor, percent - 0.25f);
					}
					else
					{
						// Unscaled images are centered; a 24 px image in a 48 px wide button
						// starts 12 px in from the left edge.
						Global.DrawImage(g, Image, new Rectangle(rec.X + (rec.Width / 2) - (Image.Width / 2), rec.Y + (rec.Height / 2) - (Image.Height / 2), Image.Width, Image.Height), textColor, percent - 0.25f);
					}
				}
				if (p_Alerts > 0 && p_DrawAlerts)
				{
					using (SolidBrush brushBackColor = new SolidBrush(Global.AntivirusTextColor))
					{
						// The 20 by 20 badge starts 17 px left of the right edge and 4 px above
						// the top, so it overhangs the corner by 3 px to the right and 4 px
						// upward.
						Global.FillRoundedRectangle(g, new RectangleF(rec.X + rec.Width - 17, rec.Y - 4, 20, 20), brushBackColor, 10);
					}
					Global.DrawString(g, p_Alerts.ToString(), this.Font, Color.White, new Rectangle(rec.X + rec.Width - 17, rec.Y - 4, 20, 20), StringAlignment.Center, StringAlignment.Center);
				}
				if (p_Overlay != null)
				{
					// Overlay is a 24 px square centered horizontally on the left edge and raised
					// 6 px above the top, tinted with the yellow logo color.
					Global.DrawImage(g, p_Overlay, new Rectangle(rec.X - 12, rec.Y - 6, 24, 24), Global.LogoColor_Yellow, 1);
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}


		protected virtual void OnAlertsChanged(EventArgs e)
		{
			if (AlertsChanged != null)
				AlertsChanged(this, e);
		}
		protected virtual void OnDrawAlertsChanged(EventArgs e)
		{
			if (DrawAlertsChanged != null)
				DrawAlertsChanged(this, e);
		}
		protected virtual void OnOverlayChanged(EventArgs e)
		{
			if (OverlayChanged != null)
				OverlayChanged(this, e);
		}
	}
}
