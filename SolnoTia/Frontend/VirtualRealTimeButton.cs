using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// The Real-Time Protection switch row. It behaves like a toggle-style VirtualOptionButton,
    /// but while checked the UI grows it from 80 to 252 pixels so that its card also holds the
    /// clean-up check boxes and the ignore list below the header. Only the header, the top 70
    /// pixels where a release toggles the switch, shows the hover colour; the rest of the card
    /// stays white.
    /// </summary>
    public class VirtualRealTimeButton : VirtualOptionButton
    {
        #region Fields

        /// <summary>
        /// The header height used for the layout; the UI toggles only on releases within the top
        /// 70 pixels of it.
        /// </summary>
        private const int HeaderHeight = 80;

        private const int ToggleArea = 70;

        private int p_MouseY;

        #endregion Fields

        #region Constructors

        public VirtualRealTimeButton()
            : base()
        {
            try
            {
                p_MouseY = -1;
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Methods

        public override void Draw(Graphics g, Point offset)
        {
            // A collapsed row is the plain toggle-style option.
            if (Bounds.Height <= HeaderHeight)
            {
                base.Draw(g, offset);
                return;
            }

            try
            {
                if (!Visible || Bounds.IsEmpty)
                {
                    return;
                }

                int toggleWidth = 18;
                float opacity = 1;
                float radius = 28;
                Color foreColor = ForeColor;
                Color foreColorDescription = Global.LabelColor;
                Rectangle bounds = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
                bool hot = Enabled && (IsMouseDown || IsMouseOver) && p_MouseY >= Bounds.Y && p_MouseY <= (Bounds.Y + ToggleArea);

                // The switch opacity follows the same steps as the option button's.
                if (!Enabled)
                {
                    opacity = 0.25f;
                    foreColor = DisabledColor;
                    foreColorDescription = DisabledColor;
                }
                else if (Checked)
                {
                    if (IsMouseDown)
                    {
                        opacity = 1;
                    }
                    else if (IsMouseOver)
                    {
                        opacity = 0.75f;
                    }
                    else
                    {
                        opacity = 0.66f;
                    }
                }

                if (DrawBackground && BackColor.A > 0)
                {
                    if (DropShadow)
                    {
                        Global.DrawShadow(g, new RectangleF(bounds.X - 60, bounds.Y - 20, bounds.Width + 120, bounds.Height + 40), Color.FromArgb(10, Color.Black), 20);
                    }

                    using (SolidBrush backBrush = new SolidBrush(BackColor))
                    {
                        Global.FillRoundedRectangle(g, new RectangleF(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1), backBrush, radius);
                    }
                }

                if (hot)
                {
                    // The header keeps its round top corners and gets square bottom corners where
                    // it meets the rest of the card.
                    using (SolidBrush hotBrush = new SolidBrush(Global.InfoColor))
                    {
                        Global.FillRoundedRectangle(g, new RectangleF(bounds.X, bounds.Y, bounds.Width - 1, HeaderHeight), hotBrush, radius);
                        g.FillRectangle(hotBrush, bounds.X, bounds.Y + HeaderHeight - radius / 2, bounds.Width - 1, radius / 2);
                    }
                }

                // A line parts the header from the options below it.
                using (Pen pen = new Pen(Global.ControlColor))
                {
                    g.DrawLine(pen, bounds.X + toggleWidth, bounds.Y + HeaderHeight, bounds.X + bounds.Width - toggleWidth, bounds.Y + HeaderHeight);
                }

                if (!string.IsNullOrEmpty(Text))
                {
                    Global.DrawString(g, Text, Font, foreColor, new Rectangle(bounds.X + Offset.X + toggleWidth, bounds.Y + Offset.Y + 15, bounds.Width - toggleWidth, 26), Alignment);
                }

                if (!string.IsNullOrEmpty(Description))
                {
                    Global.DrawString(g, Description, DescriptionFont, foreColorDescription, new Rectangle(bounds.X + toggleWidth, bounds.Y + 41, bounds.Width - toggleWidth, 26), Alignment);
                }

                if (DrawToggle && ToggleStyle && SwitchBackground != null)
                {
                    // Same place, size and tint rule as the option button's switch.
                    Color toggleColor = CurrentFrame >= 3 ? Global.EnabledColor : Global.DisabledColor;

                    Global.DrawImage(g, SwitchBackground, new Rectangle(bounds.X + 440, bounds.Y + 26, Properties.Resources.SwitchBG_4.Width / 2, Properties.Resources.SwitchBG_4.Height / 2), toggleColor, opacity, 0, 0);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            p_MouseY = e.Y;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Repaints when the pointer crosses the edge of the toggle area, so the header colour
        /// follows it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool wasInside = p_MouseY <= (Bounds.Y + ToggleArea);

            p_MouseY = e.Y;

            if (wasInside != (p_MouseY <= (Bounds.Y + ToggleArea)))
            {
                Invalidate();
            }

            base.OnMouseMove(e);
        }

        #endregion Methods
    }
}
