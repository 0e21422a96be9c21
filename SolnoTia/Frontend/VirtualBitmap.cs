/*
 * Draws a control that fills its bounds with its back colour and stretches its image over them,
 * both faded by an Alpha value clamped to the range 0 to 1. Changing Alpha raises AlphaChanged.
 * Draw paints nothing when the control is hidden, fully transparent or has empty bounds.
 */
using System;
using System.Drawing;

namespace SolnoTia.Frontend
{
    public class VirtualBitmap : VirtualControl
    {
        private float p_Alpha;

        public event EventHandler AlphaChanged;

        public float Alpha
        {
            get
            {
                return p_Alpha;
            }
            set
            {
                // Equal values return before clamping; anything below 0 or above 1 is stored as 0
                // or 1.
                if (p_Alpha.Equals(value))
                {
                    return;
                }
                else
                {
                    if (value < 0.00f)
                    {
                        value = 0.00f;
                    }

                    if (value > 1.00f)
                    {
                        value = 1.00f;
                    }

                    p_Alpha = value;
                    OnAlphaChanged(EventArgs.Empty);
                }
            }
        }

        public VirtualBitmap()
        {
            try
            {
                // Starts fully opaque.
                p_Alpha = 1.00f;
            }
            catch
            {
            }
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || p_Alpha.Equals(0.00f) || Bounds.IsEmpty)
                {
                    // Don't draw anything.

                    return;
                }

                // Bounds are shifted by offset into the caller's coordinates.
                var bounds = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);

                if (p_Alpha > 0.00f)
                {
                    // Background

                    if (BackColor.A > 0)
                    {
                        // The fill keeps BackColor's RGB but replaces its alpha with 255 × Alpha;
                        // at Alpha 0.5, Convert.ToInt32 rounds 127.5 to 128. Any nonzero BackColor
                        // alpha counts as visible.
                        using (var brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(255.00f * p_Alpha), BackColor)))
                        {
                            g.FillRectangle(brush, bounds);
                        }
                    }

                    // Image

                    if (this.Image != null)
                    {
                        // The image is stretched over the full bounds whatever its own size.
                        SolnoTia.Backend.Global.DrawImage(g, this.Image, bounds, Color.White, p_Alpha, bounds.Width, bounds.Height);
                    }
                }
            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        protected virtual void OnAlphaChanged(EventArgs e)
        {
            AlphaChanged?.Invoke(this, e);
        }
    }
}
