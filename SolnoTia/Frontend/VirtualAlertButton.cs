/*
 * Renders a rounded button that previews a VirtualAlert by painting the alert's own child controls
 * inside it. Draw picks a background color from the enabled, pressed and hover states and fills a
 * rounded rectangle. It then walks the alert's VirtualControls: labels among the first three are
 * redrawn by the button as single lines, and every other control is drawn with a fixed left shift.
 * SetBounds lays out the alert's title, description and response button against the button's
 * width, so an alert assigned after sizing keeps its old child bounds until SetBounds runs again.
 * DrawShadow paints a wide soft shadow only when the background would be visible.
 */
using System;
using System.Drawing;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	public class VirtualAlertButton : VirtualButton
	{
		/// <summary>
		/// Alert whose child controls are painted inside this button; while it is null only the
		/// background is drawn and SetBounds lays out nothing.
		/// </summary>
		private VirtualAlert p_Alert;

		public event EventHandler AlertChanged;


		public VirtualAlert Alert
		{
			get
			{
				return p_Alert;
			}
			set
			{
				if (p_Alert == null || !p_Alert.Equals(value))
				{
					p_Alert = value;
					OnAlertChanged(EventArgs.Empty);
				}
			}
		}


		public VirtualAlertButton() :
			base()
		{
			try
			{
				p_Alert = null;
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
				// percent feeds the background alpha through Universal.Percent: 0.33 when
				// disabled, 1 when pressed or hovered; in the enabled idle state it goes unused
				// and the background stays opaque white unless DrawBackground is false.
				float percent = 0.66f,
					radius = 28;
				Color backColor = Color.White;
				Rectangle rec = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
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
				}
				else if (IsMouseDown)
				{
					percent = 1;
					backColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), Global.Darken(BackColor, 10));
				}
				else if (IsMouseOver)
				{
					percent = 1;
					backColor = Color.FromArgb(Convert.ToInt32(RensaRix.Shared.Universal.Percent(percent, 1, 255)), BackColor);
				}
				if (backColor.A > 0)
				{
					using (SolidBrush brushBackColor = new SolidBrush(backColor))
					{
						Global.FillRoundedRectangle(g, new RectangleF(rec.X, rec.Y, rec.Width - 1, rec.Height - 1), brushBackColor, radius);
					}
				}
				if (p_Alert != null)
				{
					for (int i = 0; i < p_Alert.VirtualControls.Count; ++i)
					{
						VirtualControl control = p_Alert.VirtualControls[i];
						// The first three controls use a 20 px left shift, except labels, which
						// the button draws itself inside a text area that starts 60 px in and ends
						// 118 px before the right edge.
						if (i < 3)
						{
							if (control is VirtualLabel)
							{
								VirtualLabel label = control as VirtualLabel;
								string text = label.Text;
								// Only the text before the first line break is drawn, so
								// multi-line labels collapse to one line here.
								if (text.Contains(Environment.NewLine))
									text = Global.LeftOf(text, Environment.NewLine);
								// The label keeps its own Y minus 18: a label at Y 8, as SetBounds
								// gives LabelTitle, is drawn at rec.Y - 10, and one at Y 28 at
								// rec.Y + 10.
								Global.DrawString(g, text, label.Font, label.ForeColor, new Rectangle(rec.X + 60, rec.Y + label.Bounds.Y - 18, rec.Width - 178, rec.Height - 1), label.Alignment, label.LineAlignment, true, label.SingleLine);
							}
							else
							{
								control.Draw(g, new Point(rec.X - 20, rec.Y));
							}
						}
						else
						{
							// If the control's Draw adds the offset to its Bounds, as these
							// buttons do, a control at X = Width + 11, like ButtonResponse gets
							// from SetBounds, lands at rec.X + Width - 111 and its 100 px width
							// ends 11 px before the right edge.
							control.Draw(g, new Point(rec.X - 122, rec.Y));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}


		public override void DrawShadow(Graphics g, Point offset)
		{
			try
			{
				if (!Visible ||
					Bounds.IsEmpty)
					return;
				float percent = 0.66f;
				Color backColor = Color.White;
				Rectangle rec = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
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
				}
				if (backColor.A > 0)
				{
					// The shadow extends 80 px past each side, 25 px above and 30 px below the
					// button.
					Global.DrawShadow(g, new RectangleF(rec.X - 80, rec.Y - 25, rec.Width + 160, rec.Height + 55), Color.FromArgb(12, Color.Black), 20);
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}


		public override void SetBounds(int x, int y, int width, int height)
		{
			base.SetBounds(x, y, width, height);
			if (p_Alert != null)
			{
				// Child positions depend on Bounds.Width, so they are recomputed on every resize
				// after the base bounds are stored.
				p_Alert.LabelTitle.SetBounds(80, 8, Bounds.Width - 69, 20);
				p_Alert.LabelDescription.SetBounds(80, 28, Bounds.Width - 69, 20);
				p_Alert.ButtonResponse.SetBounds(Bounds.Width + 11, 11, 100, 36);
			}
		}


		protected virtual void OnAlertChanged(EventArgs e)
		{
			if (AlertChanged != null)
				AlertChanged(this, e);
		}
	}
}
