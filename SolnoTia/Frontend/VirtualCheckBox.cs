/*
 * Draws a round checkbox with an optional label onto a shared Graphics surface and flips its
 * checked state on click. The Checked and UncheckedImage setters store the value, call Invalidate
 * and raise their change event, so the next Draw shows the new state. Draw picks a fill colour and
 * opacity from the enabled, pressed, hovered and checked states. It then paints either the
 * 22-pixel circle or the supplied Image, a check mark or the unchecked image, and the text to the
 * right.
 */
using System;
using RensaRix;
using System.Drawing;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Properties;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    public class VirtualCheckBox : VirtualControl
    {
        private bool p_Checked;
        private Bitmap p_UncheckedImage;

        public event EventHandler CheckedChanged;
        public event EventHandler UncheckedImageChanged;

        public bool Checked
        {
            get { return p_Checked; }
            set
            {
                // Only a real change invalidates and raises CheckedChanged; assigning the current
                // value does nothing.
                if (!p_Checked.Equals(value))
                {
                    p_Checked = value;
                    Invalidate();
                    OnCheckedChanged(EventArgs.Empty);
                }
            }
        }
        public Bitmap UncheckedImage
        {
            get { return p_UncheckedImage; }
            set
            {
                // A change is detected when the stored image is null or differs from the new one,
                // so assigning null while already null still invalidates and raises
                // UncheckedImageChanged.
                if (p_UncheckedImage == null || !p_UncheckedImage.Equals(value))
                {
                    p_UncheckedImage = value;
                    Invalidate();
                    OnUncheckedImageChanged(EventArgs.Empty);
                }
            }
        }

        public VirtualCheckBox() : base()
        {
            try
            {
                p_Checked = false;
                p_UncheckedImage = null;
            }
            catch { }
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Bounds.IsEmpty)
                    return;

                // States are tested in priority order: disabled, then pressed, then hovered, then
                // checked. The first match sets the opacity and, in most branches, a fill from
                // Global.EnabledColor; with none matching, the box keeps ControlColor at half
                // opacity.
                float opacity = .5f;
                Color boxColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), Global.ControlColor);
                Color textColor = ForeColor;
                Rectangle rect = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);

                if (!Enabled)
                {
                    // When disabled and unchecked, boxColor keeps the value built above; only the
                    // lower opacity reaches the images drawn below.
                    opacity = .25f;
                    if (p_Checked)
                        boxColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), Global.EnabledColor);
                    textColor = DisabledColor;
                }
                else if (IsMouseDown)
                {
                    opacity = 1f;
                    boxColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), Global.EnabledColor);
                }
                else if (IsMouseOver)
                {
                    opacity = .8f;
                    boxColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), Global.EnabledColor);
                }
                else if (p_Checked)
                {
                    opacity = .66f;
                    boxColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), Global.EnabledColor);
                }

                if (Image == null)
                {
                    // The circle is centred vertically: with rect.Y 10 and height 40, its top is
                    // 10 + 20 - 11 = 19, so it spans 19 to 41.
                    using (SolidBrush brush = new SolidBrush(boxColor))
                        g.FillEllipse(brush, rect.X, (rect.Y + (rect.Height / 2)) - 11, 22, 22);
                }

                // When unchecked with no UncheckedImage, hovering previews the check mark in the
                // current box colour instead.
                if (p_Checked)
                {
                    // A custom Image takes the place of both the circle and the built-in check
                    // mark, centred in the whole control and tinted with ForeColor.
                    if (Image != null)
                    {
                        Global.DrawImage(g, Image, new Rectangle(
                        (rect.X + (rect.Width / 2)) - (Image.Width / 2),
                        (rect.Y + (rect.Height / 2)) - (Image.Height / 2),
                        Image.Width, Image.Height), ForeColor, opacity);
                    }
                    else
                    {
                        // Draw checkmark on checkbox
                        Global.DrawImage(g, Resources.Check, new Rectangle(rect.X + 4, (rect.Y + (rect.Height / 2)) - (Resources.Check.Height / 2),
                            Resources.Check.Width, Resources.Check.Height), Color.White, opacity);
                    }
                }
                else if (p_UncheckedImage != null)
                {
                    Global.DrawImage(g, p_UncheckedImage, new Rectangle(
                        (rect.X + (rect.Width / 2)) - (p_UncheckedImage.Width / 2),
                        (rect.Y + (rect.Height / 2)) - (p_UncheckedImage.Height / 2),
                        p_UncheckedImage.Width, p_UncheckedImage.Height), ForeColor, opacity);
                }
                else if (IsMouseOver)
                    // Draw checkmark on checkbox
                    Global.DrawImage(g, Resources.Check, new Rectangle(rect.X + 4, (rect.Y + (rect.Height / 2)) - (Resources.Check.Height / 2),
                        Resources.Check.Width, Resources.Check.Height), boxColor, opacity);

                if (!string.IsNullOrEmpty(Text))
                {
                    // Text starts 30 pixels in, clearing the 22-pixel circle, and is centred
                    // vertically.
                    Global.DrawString(g, Text, Font, textColor,
                        new Rectangle(rect.X + 30, rect.Y, rect.Width - 31, rect.Height - 1), Alignment, StringAlignment.Center);
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Toggling through the property runs the change check, invalidation and CheckedChanged
            // before the base click handling.
            Checked = !p_Checked;
            base.OnMouseClick(e);
        }

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            if (CheckedChanged != null)
                CheckedChanged(this, e);
        }
        protected virtual void OnUncheckedImageChanged(EventArgs e)
        {
            if (UncheckedImageChanged != null)
                UncheckedImageChanged(this, e);
        }
    }
}
