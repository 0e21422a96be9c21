/*
 * Draws a rounded button that doubles as a download progress bar, layering in a fixed order:
 * optional panel-colored clearing, hover shadow, body fill, a green progress fill sized from
 * BytesReceived against BytesTotal, border, image and centered text. Colors and their alpha are
 * chosen first from the enabled, pressed and hovered states, and the layers then use them.
 * BytesReceived and BytesTotal are plain stored values whose setters raise change events only when
 * the value actually differs. Any exception while drawing is logged and swallowed, so a failure
 * leaves a partly drawn button instead of propagating.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    public class VirtualDownloadButton : VirtualButton 
    {
        #region Private Variables

        /// <summary>
        /// Download counters. Both start at 0, which keeps the progress bar hidden until both are
        /// positive.
        /// </summary>
        private long p_BytesReceived;
        private long p_BytesTotal;

        #endregion

        #region Properties

        public long BytesReceived
        {
            get { return p_BytesReceived; }
            set
            {
                // Equal assignments are ignored, so subscribers are not notified when the same
                // byte count is reported twice.
                if (!p_BytesReceived.Equals(value))
                {
                    p_BytesReceived = value;
                    OnBytesReceivedChanged(EventArgs.Empty);
                }
            }
        }
        public long BytesTotal
        {
            get { return p_BytesTotal; }
            set
            {
                if (!p_BytesTotal.Equals(value))
                {
                    p_BytesTotal = value;
                    OnBytesTotalChanged(EventArgs.Empty);
                }
            }
        }

        #endregion
        #region Events

        public event EventHandler BytesReceivedChanged;
        public event EventHandler BytesTotalChanged;

        #endregion

        public VirtualDownloadButton()
        {
            p_BytesReceived = 0;
            p_BytesTotal = 0;
        }
        
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible) return;
                if (Bounds.IsEmpty) return;
                
                // percentage stays 1.0 for the normal state. Disabled lowers it to 0.33 and hover
                // or press to 0.66, and it feeds the alpha of most colors computed below.
                float percentage = 1.0f;
                float radius = 28;
                Color bgColor = Color.Transparent;
                Color fgColor = Color.Transparent;
                Color foreColor = this.ForeColor;
                Rectangle r = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);

                // The corner radius is 28 by default and 14 for heights under 50, but TabStyle
                // forces 28 back regardless of height. buttonHeight is half the radius (14 or 7)
                // and sizes the squared-off corners of a pushed button.
                if (r.Height < 50) radius = 14;
                if (this.TabStyle) radius = 28;
                float buttonHeight = radius / 2;

                if (this.DrawBackground)
                {
                    if (this.BackColor.A > 0) bgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), this.BackColor);
                    if (this.BorderColor.A > 0) fgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), this.BorderColor);
                }

                // Disabled styling replaces the colors above. With DrawDisabled the button's own
                // colors are kept at lower alpha; otherwise a white fill and ControlColorDark
                // border are used. Without DrawBackground both become fully transparent, so no
                // fill or border is drawn.
                if (!Enabled)
                {
                    percentage = 0.33f;
                    if (this.DrawBackground)
                    {
                        if (this.DrawDisabled)
                        {
                            if (this.BackColor.A > 0) bgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), this.BackColor);
                            if (this.BorderColor.A > 0) fgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), this.BorderColor);
                        }
                        else
                        {
                            bgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), Color.White);
                            fgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), Global.ControlColorDark);
                        }
                    }
                    else
                    {
                        bgColor = Color.FromArgb(0, Color.Transparent);
                        fgColor = Color.FromArgb(0, Color.Transparent);
                    }
                    foreColor = this.DisabledColor;
                }
                else
                {
                    // Press wins over hover. Only the fill and text colors change here, and the
                    // border keeps its full-strength color from above. The fill is set whenever
                    // BackColor has alpha, even when DrawBackground is off.
                    if (this.IsMouseDown)
                    {
                        percentage = 0.66f;
                        if (this.BackColor.A > 0) bgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), Global.Darken(this.BackColor, 10));
                        foreColor = Global.Darken(this.ForeColor, 25);
                    }
                    else if (this.IsMouseOver)
                    {
                        percentage = 0.66f;
                        if (this.BackColor.A > 0) bgColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), this.BackColor);
                        foreColor = Global.Lighten(this.ForeColor, 10);
                    }
                }

                // This takes effect only when the owner is a VirtualPanel. It paints a 20-pixel
                // band above the button that fades from transparent into the panel's BackColor,
                // then solid panel color over the button reaching 10 pixels past each side and 20
                // below, covering whatever was drawn there before.
                if (this.ClearBackground)
                {
                    if (this.Owner != null)
                    {
                        VirtualPanel vPanel = this.Owner as VirtualPanel;
                        if (vPanel != null)
                        {
                            RectangleF rectangle = new RectangleF(r.X - 10, r.Y - 20, r.Width + 20, 20);
                            using (LinearGradientBrush brush = new LinearGradientBrush(rectangle, Color.Transparent, vPanel.BackColor, LinearGradientMode.Vertical))
                            {
                                g.FillRectangle(brush, rectangle);
                            }

                            rectangle = new RectangleF(r.X - 10, r.Y, r.Width + 20, r.Height + 20);
                            using (SolidBrush brush = new SolidBrush(vPanel.BackColor))
                            {
                                g.FillRectangle(brush, rectangle);
                            }
                        }
                    }
                }

                // The glow is drawn only for an enabled Default button that is hovered or pressed.
                // It is drawn before the body, so the fill covers its centre.
                if (this.IsMouseDown || this.IsMouseOver)
                {
                    if (this.Default && this.Enabled)
                    {
                        Global.DrawShadow(g, new RectangleF(r.X- 10, r.Y - 5, r.Width + 20, r.Height + 20), Color.FromArgb(100, this.BackColor), 20.0f);
                    }
                }

                // A pushed button fills with BackColor regardless of bgColor. Unless TabStyle is
                // set, two buttonHeight squares cover the bottom corners so only the top stays
                // rounded; for example, radius 14 gives 7-by-7 squares.
                if (this.Pushed)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(Universal.Percent(percentage, 1, 255)), this.BackColor)))
                    {
                        Global.FillRoundedRectangle(g, new RectangleF(r.X, r.Y, r.Width - 1, r.Height - 1), brush, radius);
                        if (!this.TabStyle)
                        {
                            g.FillRectangle(brush, r.X, r.Y + r.Height - buttonHeight - 1, buttonHeight, buttonHeight);
                            g.FillRectangle(brush, r.X + r.Width - buttonHeight - 1, r.Y + r.Height - buttonHeight - 1, buttonHeight, buttonHeight);
                        }
                    }
                }
                else
                {
                    if (bgColor.A > 0)
                    {
                        using (SolidBrush brush = new SolidBrush(bgColor))
                        {
                            Global.FillRoundedRectangle(g, new RectangleF(r.X, r.Y, r.Width - 1, r.Height - 1), brush, radius);
                        }
                    }
                }

                // Both counts must be positive, so a zero or negative total never reaches the
                // scaling and no bar is drawn before the total is known.
                if (BytesReceived > 0 && BytesTotal > 0)
                {
                    // percent is a pixel width along the button, not a fraction, which is why it
                    // is compared with small pixel thresholds below.
                    float percent = Universal.Percent(BytesReceived, BytesTotal, r.Width - 1);
                    
                    using (SolidBrush brush = new SolidBrush(Global.Darken(Global.LogoColor_Green, 50)))
                    {
                        // Fills over 9 pixels use the rounded shape and, until within 7 pixels of
                        // the right end, add a 5-pixel strip at the leading edge so the bar ends
                        // flat. Fills just over 5 up to 9 pixels use an ellipse with a 3-pixel
                        // strip, fills just over 2 up to 5 pixels use a narrower inset ellipse,
                        // and 2 pixels or less draws nothing.
                        if (percent > 9)
                        {
                            Global.FillRoundedRectangle(g, new RectangleF(r.X, r.Y, percent, r.Height - 1), brush, radius);

                            if (percent < r.Width - 7)
                            {
                                g.FillRectangle(brush, r.X + percent - 5, r.Y, 5, r.Height - 1);
                            }
                        }
                        else if (percent > 5)
                        {
                            g.FillEllipse(brush, r.X, r.Y, percent, r.Height - 1);
                            g.FillRectangle(brush, r.X + percent - 3, r.Y, 3, r.Height - 1);
                        }
                        else if (percent > 2)
                        {
                            g.FillEllipse(brush, r.X, r.Y + 4, percent, r.Height - 9);
                            g.FillRectangle(brush, r.X + percent - 1, r.Y + 3, 1, r.Height - 7);
                        }
                    }
                }

                // The border is drawn after the progress fill, so the bar never covers the
                // outline.
                if (fgColor.A > 0)
                {
                    using (Pen pen = new Pen(fgColor))
                    {
                        Global.DrawRoundedRectangle(g, new RectangleF(r.X, r.Y, r.Width - 1, r.Height - 1), pen, radius);
                    }
                }
                
                // Scaled images fill the whole button. Otherwise, with text, Near alignment puts
                // the image's right edge at one third of the width and any other alignment places
                // it 4 pixels from the left; without text the image is centered. All placements
                // are vertically centered and are passed foreColor.
                if (this.Image != null)
                {
                    if (!string.IsNullOrEmpty(Text))
                    {
                        if (this.ScaleImage)
                        {
                            Global.DrawImage(g, Image, new Rectangle(r.X, r.Y, r.Width-1, r.Height-1), foreColor, 1.0f, 0, 0);
                        }
                        else
                        {
                            if (this.Alignment.Equals(StringAlignment.Near))
                            {
                                Global.DrawImage(g, this.Image, new Rectangle(r.X + (r.Width/3) - this.Image.Width, r.Y + (r.Height/2) - (this.Image.Height/2), this.Image.Width, this.Image.Height), foreColor, 1.0f, 0, 0);
                            }
                            else
                            {
                                Global.DrawImage(g, this.Image, new Rectangle(r.X + 4, r.Y + (r.Height/2) - (this.Image.Height/2), this.Image.Width, this.Image.Height), foreColor, 1.0f, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        if (this.ScaleImage)
                        {
                            Global.DrawImage(g, Image, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1), foreColor, 1.0f, 0, 0);
                        }
                        else
                        {
                            Global.DrawImage(g, this.Image, new Rectangle(r.X + (r.Width/2) - (this.Image.Width/2), r.Y + (r.Height/2) - (this.Image.Height/2), this.Image.Width, this.Image.Height), foreColor, 1.0f, 0, 0);
                        }
                    }
                }
                
                // Text is always centered both ways, whatever Alignment says, and is drawn last so
                // it sits above the progress bar and image.
                if (!string.IsNullOrEmpty(this.Text))
                {
                    Global.DrawString(g, this.Text, this.Font, foreColor, new Rectangle(r.X, r.Y, r.Width-1, r.Height-1), StringAlignment.Center, StringAlignment.Center, true, true, false, null);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and not rethrown, so a failed paint
                // does not stop the caller's drawing.
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        #region Overrides

        /// <summary>
        /// Both raisers are virtual so derived controls can react to count changes. Handlers run
        /// synchronously inside the property setter.
        /// </summary>
        protected virtual void OnBytesReceivedChanged(EventArgs e)
        {
            if (BytesReceivedChanged != null) BytesReceivedChanged(this, e);
        }
        protected virtual void OnBytesTotalChanged(EventArgs e)
        {
            if (BytesTotalChanged != null) BytesTotalChanged(this, e);
        }

        #endregion
    }
}
