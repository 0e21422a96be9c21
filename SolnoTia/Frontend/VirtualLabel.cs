/*
 * Draws a label-style VirtualControl: an optional rounded background with a drop shadow, an
 * optional image, and then either a one-pixel separator line or text. Draw shifts Bounds by the
 * caller's offset and paints each layer in that order, so text lands on top of the image and
 * background. The extra properties only store settings and raise their Changed events, and Draw
 * reads them on each call. A disabled label draws its line or text in DisabledColor and its image
 * at quarter alpha.
 */
using System;
using System.Drawing;
using System.Linq;

using SolnoTia.Backend;
using SolnoTia.Frontend;

using RensaRix.Shared;

namespace SolnoTia.Frontend
{
    public class VirtualLabel : VirtualControl
    {
        public event EventHandler DropShadowChanged;
        public event EventHandler ImageAlignmentChanged;
        public event EventHandler LineAlignmentChanged;
        public event EventHandler SeparatorChanged;
        public event EventHandler SingleLineChanged;

        private bool p_DropShadow;
        public bool DropShadow {
            get { return p_DropShadow; }
            set {
                if (!p_DropShadow.Equals(value)) {
                    p_DropShadow = value;
                    this.OnDropShadowChanged(EventArgs.Empty);
                }
            }
        }

        private StringAlignment p_ImageAlignment;
        public StringAlignment ImageAlignment {
            get { return p_ImageAlignment; }
            set {
                if (!p_ImageAlignment.Equals(value)) {
                    p_ImageAlignment = value;
                    this.OnImageAlignmentChanged(EventArgs.Empty);
                }
            }
        }

        private StringAlignment p_LineAlignment;
        public StringAlignment LineAlignment {
            get { return p_LineAlignment; }
            set {
                if (!p_LineAlignment.Equals(value)) {
                    p_LineAlignment = value;
                    this.OnLineAlignmentChanged(EventArgs.Empty);
                }
            }
        }

        private bool p_Separator;
        public bool Separator {
            get { return p_Separator; }
            set {
                if (!p_Separator.Equals(value)) {
                    p_Separator = value;
                    this.OnSeparatorChanged(EventArgs.Empty);
                }
            }
        }

        private bool p_SingleLine;
        public bool SingleLine {
            get { return p_SingleLine; }
            set {
                if (!p_SingleLine.Equals(value)) {
                    p_SingleLine = value;
                    this.OnSingleLineChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Defaults are no shadow, image at the near edge, text centred vertically, text rather
        /// than a separator, and single-line text.
        /// </summary>
        public VirtualLabel() : base() {
            try {
                this.p_DropShadow = false;
                this.p_ImageAlignment = StringAlignment.Near;
                this.p_LineAlignment = StringAlignment.Center;
                this.p_Separator = false;
                this.p_SingleLine = true;
            }
            catch { }
        }

        /// <summary>
        /// Nothing is drawn when the label is invisible or Bounds is empty. Any exception is logged
        /// and the rest of the drawing is skipped.
        /// </summary>
        public override void Draw(Graphics g, Point offset) {
            try {
                if (!this.Visible || this.Bounds.IsEmpty) {
                    return;
                }

                // glob_alpha affects only the image; the background and shadow keep their own
                // colour alpha whether or not the label is enabled.
                float glob_alpha = 1.0f;
                // Corner radius depends on the height. 60 or more keeps 28, 30 to 59 gives 38, and
                // under 30 gives 12, because the second test overrides the first. For example,
                // height 45 gives 38 and height 20 gives 12.
                int radius = 28;
                Color color = this.ForeColor;
                Rectangle b = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
                if (b.Height < 60) {
                    radius = 38;
                }
                if (b.Height < 30) {
                    radius = 12;
                }

                // For disabled controls, make it a little dimmer
                if (!Enabled) {
                    // Make everything transparent
                    glob_alpha = 0.25f;
                    color = this.DisabledColor;
                }

                // Draw background
                if (this.BackColor.A > 0) {
                    // Draw drop shadow affect if needed
                    if (this.p_DropShadow) {
                        // The shadow rectangle extends 20 pixels above and below and 60 to each
                        // side, narrowed to 20 per side when the label is under 200 wide. For
                        // width 150 at x 10 it spans x -10 to 180. It is drawn only when the
                        // background is visible, meaning BackColor alpha is above 0.
                        RectangleF bf = new RectangleF(b.X - 60, b.Y - 20, b.Width + 120, b.Height + 40);
                        if (b.Width < 200) {
                            bf.X = b.X - 20;
                            bf.Width = b.Width + 40;
                        }
                        Global.DrawShadow(
                            g,
                            bf,
                            System.Drawing.Color.FromArgb(10, System.Drawing.Color.Black),
                            20f);
                    }

                    // Draw rounded rectangle
                    using (SolidBrush sb = new SolidBrush(this.BackColor)) {
                        // Width and height are reduced by 1, so the right and bottom edges fall
                        // inside the bounds.
                        Global.FillRoundedRectangle(g,
                            new RectangleF(b.X, b.Y, b.Width - 1, b.Height - 1),
                            sb,
                            radius);
                    }
                }

                // Draw image
                if (this.Image != null) {
                    // ScaleImage stretches the image over the whole rectangle; otherwise the image
                    // keeps its own size and is centred vertically. Both paths tint with
                    // ForeColor, not the disabled colour.
                    if (this.ScaleImage) {
                        Global.DrawImage(g, this.Image, new Rectangle(b.X, b.Y, b.Width - 1, b.Height - 1),
                            this.ForeColor, glob_alpha, 0, 0);
                    }
                    else {
                        // Horizontal placement follows ImageAlignment together with the matching
                        // Padding side. Far with b.X 0, width 200, a 32-pixel image and right
                        // padding 4 puts the image at x 164.
                        switch (p_ImageAlignment) {
                            case System.Drawing.StringAlignment.Near:
                                Global.DrawImage(g, this.Image, new Rectangle(
                                    b.X + this.Padding.Left, b.Y + b.Height / 2 - this.Image.Height / 2,
                                    this.Image.Width, this.Image.Height),
                                    this.ForeColor, glob_alpha, 0, 0);
                                break;
                            case System.Drawing.StringAlignment.Center:
                                Global.DrawImage(g, this.Image, new Rectangle(
                                    b.X + b.Width / 2 - this.Image.Width / 2, b.Y + b.Height / 2 - this.Image.Height / 2,
                                    this.Image.Width, this.Image.Height),
                                    this.ForeColor, glob_alpha, 0, 0);
                                break;
                            case System.Drawing.StringAlignment.Far:
                                Global.DrawImage(g, this.Image, new Rectangle(
                                    b.X + b.Width - this.Image.Width - this.Padding.Right, b.Y + b.Height / 2 - this.Image.Height / 2,
                                    this.Image.Width, this.Image.Height),
                                    this.ForeColor, glob_alpha, 0, 0);
                                break;
                        }
                    }
                }

                // Draw separator or text
                if (p_Separator) {
                    // The separator replaces the text entirely. It is a 1-pixel-high line inset by
                    // the left and right padding and placed half the height below the top padding;
                    // with Padding.Top 0 and height 40 it sits at b.Y + 20.
                    using (SolidBrush sb = new SolidBrush(color)) {
                        g.FillRectangle(
                            sb,
                            b.X + Padding.Left,
                            b.Y + Padding.Top + b.Height / 2,
                            b.Width - Padding.Left - Padding.Right - 1,
                            1);
                    }
                }
                else {
                    if (!string.IsNullOrEmpty(this.Text)) {
                        string text = Text;
                        // Only single-line text containing Environment.NewLine goes through
                        // Universal.LeftOf; other text is drawn as is.
                        if (p_SingleLine && Text.Contains(Environment.NewLine)) {
                            text = Universal.LeftOf(Text, Environment.NewLine, "", false);
                        }

                        // The text rectangle is the bounds inset by Padding, less one pixel on the
                        // right and bottom. Horizontal alignment comes from Alignment and vertical
                        // alignment from LineAlignment.
                        Global.DrawString(
                            g,
                            text,
                            this.Font,
                            color,
                            new Rectangle(
                                b.X + Padding.Left, b.Y + Padding.Top,
                                b.Width - Padding.Left - Padding.Right - 1, b.Height - Padding.Top - Padding.Bottom - 1),
                            this.Alignment,
                            p_LineAlignment,
                            true, p_SingleLine, false, null);
                    }
                }
            }
            catch (Exception e) {
                Global.LogEvent(GetType(), e, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Each On* method raises its event with this label as sender.
        /// </summary>
        protected virtual void OnDropShadowChanged(EventArgs e) {
            if (this.DropShadowChanged != null) {
                this.DropShadowChanged(this, e);
            }
        }

        protected virtual void OnImageAlignmentChanged(EventArgs e) {
            if (this.ImageAlignmentChanged != null) {
                this.ImageAlignmentChanged(this, e);
            }
        }

        protected virtual void OnLineAlignmentChanged(EventArgs e) {
            if (this.LineAlignmentChanged != null) {
                this.LineAlignmentChanged(this, e);
            }
        }

        protected virtual void OnSeparatorChanged(EventArgs e) {
            if (this.SeparatorChanged != null) {
                this.SeparatorChanged(this, e);
            }
        }

        protected virtual void OnSingleLineChanged(EventArgs e) {
            if (this.SingleLineChanged != null) {
                this.SingleLineChanged(this, e);
            }
        }

    }
}
