/*
 * Draws a card-style option button: a title and description on the left, a "Recommended" pill
 * beside the title when Default is true, and a rounded badge with a right arrow near the right
 * edge. Colors are chosen first. The background comes from BackColor with an alpha set by the
 * state; in the idle state it stays transparent unless DrawBackground is set and BackColor has
 * some alpha. Disabled buttons dim the background and use DisabledColor for text, while press or
 * hover darken or lighten the text and badge. Text areas are sized from the card height, while the
 * badge and arrow sit at fixed offsets from the top-right corner.
 */
using System;
using System.Drawing;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
	public class VirtualAntivirusButton : VirtualButton
	{
		private string p_Description;
		private Font p_DescriptionFont;

		public event EventHandler DescriptionChanged;
		public event EventHandler DescriptionFontChanged;


		public string Description
		{
			get
			{
				return p_Description;
			}
			set
			{
				if (string.IsNullOrEmpty(p_Description) ||
					!p_Description.Equals(value))
				{
					p_Description = value;
					OnDescriptionChanged(EventArgs.Empty);
				}
			}
		}
		public Font DescriptionFont
		{
			get
			{
				return p_DescriptionFont;
			}
			set
			{
				if (p_DescriptionFont == null || !p_DescriptionFont.Equals(value))
				{
					p_DescriptionFont = value;
					OnDescriptionFontChanged(EventArgs.Empty);
				}
			}
		}


		public VirtualAntivirusButton()
			: base()
		{
			try
			{
				p_Description = string.Empty;
				// Default description font: the system menu font family at size 12.
				p_DescriptionFont = new Font(SystemFonts.MenuFont.FontFamily, 12);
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
				float radius2 = radius / 2;
				Color backColor = Color.Transparent,
					circleColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), Global.InfoTextColor),
					textColor = ForeColor;
				Rectangle rec = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
				if (DrawBackground)
				{
					if (BackColor.A > 0)
					{
						backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), BackColor);
					}
				}
				if (!Enabled)
				{
					percent = 0.33f;
					if (DrawBackground)
					{
						backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), BackColor);
					}
					else
					{
						backColor = Color.Transparent;
					}
					// Disabled buttons keep the idle badge color; only the text and background
					// change.
					textColor = DisabledColor;
				}
				else if (IsMouseDown)
				{
					percent = 1;
					if (BackColor.A > 0)
					{
						backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), Global.Darken(BackColor, 10));
					}
					circleColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), Global.Darken(Global.InfoTextColor, 10));
					textColor = Global.Darken(ForeColor, 10);
				}
				else if (IsMouseOver)
				{
					percent = 1;
					if (BackColor.A > 0)
					{
						backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), BackColor);
					}
					circleColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), Global.InfoTextColor);
					textColor = Global.Lighten(ForeColor, 10);
				}
				if (backColor.A > 0)
				{
					using (SolidBrush brushBackground = new SolidBrush(backColor))
					{
						Global.FillRoundedRectangle(g, new RectangleF(rec.X, rec.Y, rec.Width - 1, rec.Height - 1), brushBackground, radius);
					}
				}
				if (!string.IsNullOrEmpty(Text))
				{
					// With height 100 the title fills y+20 to y+40 and the description y+30 to
					// y+100, both ending 80 px before the right edge, clear of the badge that
					// starts 62 px before it; both are skipped when Text is empty.
					Global.DrawString(g, Text, Font, textColor, new Rectangle(rec.X + 20, rec.Y + 20, rec.Width - 100, rec.Height / 2 - 30), StringAlignment.Near, StringAlignment.Center);
					Global.DrawString(g, p_Description, p_DescriptionFont, Global.LabelColor, new Rectangle(rec.X + 20, rec.Y + rec.Height / 2 - 20, rec.Width - 100, rec.Height / 2 + 20), StringAlignment.Near, StringAlignment.Center, false, false);
					if (Default == true)
					{
						var x = rec.X + 30;
						// The pill starts 10 px past the title's measured width, since the title
						// begins at +20 and the pill base at +30.
						var size = Global.MeasureString(g, this.Text, Font, new Size(rec.Width - 100, rec.Height), StringAlignment.Center, StringAlignment.Center, true, false, false);
						x = x + size.Width;
						using (SolidBrush brushAntivirus = new SolidBrush(Color.FromArgb(Convert.ToInt32(Universal.Percent(percent, 1, 255)), Global.AntivirusColor)))
						{
							Global.FillRoundedRectangle(g, new RectangleF(x, rec.Y + 19, 118, rec.Height / 2 - 30), brushAntivirus, radius2);
						}
						// The pill label uses the description font, centered in the same 118 px
						// wide rectangle as the pill.
						Global.DrawString(g, "Recommended", p_DescriptionFont, Global.AntivirusTextColor, new Rectangle(x, rec.Y + 19, 118, rec.Height / 2 - 30), StringAlignment.Center, StringAlignment.Center);
					}
				}
				using (SolidBrush brushCircle = new SolidBrush(circleColor))
				{
					// The badge is a 40 px square with radius 14, 22 px in from the right edge and
					// 30 px below the top whatever the card height; the arrow is drawn at fixed
					// offsets inside it.
					Global.FillRoundedRectangle(g, new RectangleF(rec.X + rec.Width - 62, rec.Y + 30, 40, 40), brushCircle, radius2);
				}
				g.DrawImage(Resources.RightArrow, rec.X + rec.Width - 50, rec.Y + 41, Resources.RightArrow.Width, Resources.RightArrow.Height);
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}

		protected virtual void OnDescriptionChanged(EventArgs e)
		{
			if (DescriptionChanged != null)
				DescriptionChanged(this, e);
		}
		protected virtual void OnDescriptionFontChanged(EventArgs e)
		{
			if (DescriptionFontChanged != null)
				DescriptionFontChanged(this, e);
		}
	}
}
