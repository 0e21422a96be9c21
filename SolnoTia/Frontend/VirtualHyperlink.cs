namespace SolnoTia.Frontend
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using SolnoTia.Backend;
    using RensaRix.Shared;

    /// <summary>
    /// Represents a custom control that displays text similar to that of a hyperlink
    /// </summary>
    public class VirtualHyperlink : VirtualControl
    {
        /// <summary>
        /// Underlying object
        /// </summary>
        private bool p_DrawBackground;

        /// <summary>
        /// Underlying object
        /// </summary>
        private Color p_HotColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualHyperlink" />class
        /// </summary>
        public VirtualHyperlink()
        {
            try
            {
                // Text starts centred with no background at rest. HotColor starts black and only
                // takes effect while the mouse is pressed.
                Alignment = StringAlignment.Center;
                BackColor = Global.ButtonColor;
                ForeColor = Global.DefaultButtonColor;
                p_DrawBackground = false;
                p_HotColor = Color.Black;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Occurs when the <see cref="DrawBackground" /> property is changed.
        /// </summary>
        public event EventHandler DrawBackgroundChanged;

        /// <summary>
        /// Occurs when the <see cref="HotColor" /> property is changed.
        /// </summary>
        public event EventHandler HotColorChanged;

        /// <summary>
        /// Gets or sets a value that indicates whether to draw a background on the control
        /// </summary>
        public bool DrawBackground
        {
            get { return p_DrawBackground; }

            set
            {
                // Raises DrawBackgroundChanged only when the value actually changes, so assigning
                // the current value is a no-op.
                if (!p_DrawBackground.Equals(value))
                {
                    p_DrawBackground = value;
                    OnDrawBackgroundChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used for mouse interaction 
        /// </summary>
        public Color HotColor
        {
            get { return p_HotColor; }
            set
            {
                // Repaints and notifies only on a real change. Assigning an equal colour does
                // neither.
                if (!p_HotColor.Equals(value))
                {
                    p_HotColor = value;
                    Invalidate();
                    OnHotColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Draws the <see cref="VirtualHyperlink" />
        /// </summary>
        /// <param name="g">
        /// <see cref="Graphics" /> used to paint
        /// </param>
        /// <param name="offset">
        /// <see cref="Point" /> to paint the object.
        /// </param>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                // Hidden or zero-sized links draw nothing. This also keeps the size arithmetic
                // below from producing negative rectangles.
                if (!Visible || Bounds.IsEmpty)
                    return;

                var imageWidth = 0;
                var impactAlpha = 1f;
                var fontStyle = FontStyle.Regular;
                var textColor = ForeColor;
                // Bounds are relative to the owner. Adding offset moves them into the coordinate
                // space of g.
                var pathToDraw = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);

                // Disabled wins over pressed: the HotColor branch is only reached when enabled.
                // impactAlpha 0.5 also fades the fill and the image.
                if (!Enabled)
                {
                    impactAlpha = .5f;
                    textColor = DisabledColor;
                }
                else
                {
                    // Pressing tints the text and image with HotColor. The alpha stays at full.
                    if (IsMouseDown)
                    {
                        impactAlpha = 1f;
                        textColor = p_HotColor;
                    }
                }

                // Hover or press always underlines and fills, whether or not DrawBackground is
                // set. The fill alpha is derived from impactAlpha, so a disabled link gets a
                // fainter fill.
                if (IsMouseDown || IsMouseOver)
                {
                    fontStyle = FontStyle.Underline;

                    var backgroundColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(impactAlpha, 1, 255)), BackColor);
                    // Width and height are reduced by one so the rounded fill stays inside the
                    // bounds.
                    using (var backgroundBrush = new SolidBrush(backgroundColor))
                        Global.FillRoundedRectangle(g, new RectangleF(pathToDraw.X, pathToDraw.Y, pathToDraw.Width - 1, pathToDraw.Height - 1), backgroundBrush, 16);
                }
                else
                {
                    if (p_DrawBackground)
                    {
                        // At rest, the optional background uses a third of impactAlpha, so it
                        // stays fainter than the hover fill.
                        var backgroundColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(impactAlpha / 3, 1f, 255)), BackColor);
                        using (var backgroundBrush = new SolidBrush(backgroundColor))
                            Global.FillRoundedRectangle(g, new RectangleF(pathToDraw.X, pathToDraw.Y, pathToDraw.Width - 1, pathToDraw.Height - 1), backgroundBrush, 16);
                    }
                }

                if (Image != null)
                {
                    // The image sits 2 px from the left and is centred vertically. For example, a
                    // 30 px high link with a 16 px image draws it at y + 15 - 8 = y + 7.
                    imageWidth = Image.Width;
                    Global.DrawImage(g, Image, new Rectangle(pathToDraw.X + 2, pathToDraw.Y + pathToDraw.Height / 2 - Image.Height / 2, Image.Width, Image.Height), textColor, impactAlpha);
                }

                // The text rectangle starts after the image width, so an image pushes the text
                // right.
                if (!string.IsNullOrEmpty(Text))
                {
                    // GraphicsUnit.Pixel makes Font.Size count as pixels whatever unit the
                    // control's font uses. The temporary font is disposed after drawing.
                    using (var textFont = new Font(Font.FontFamily, Font.Size, fontStyle, GraphicsUnit.Pixel))
                        Global.DrawString(g, Text, textFont, textColor, new Rectangle(pathToDraw.X + imageWidth, pathToDraw.Y, pathToDraw.Width - imageWidth - 1, pathToDraw.Height - 1), Alignment, StringAlignment.Center);
                }
            }
            catch (Exception ex)
            {
                // Paint errors are logged and not rethrown, so one failing link never aborts the
                // caller's drawing.
                Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseClick" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="MouseEventArgs" /> object containing the event data.
        /// </param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (Enabled)
            {
                // The cursor is set on the nearest real control: the owner itself when it is a
                // VirtualUserControl, or the VirtualCategoryPanel behind a VirtualCategory. Any
                // other owner leaves the cursor unchanged.
                if (Owner != null)
                {
                    if (Owner is VirtualUserControl owner)
                        owner.Cursor = Cursors.Arrow;
                    else if (Owner is VirtualCategory c)
                        if (c.Owner is VirtualCategoryPanel p)
                            p.Cursor = Cursors.Arrow;
                }

                // Repaint so the press state no longer shows.
                Invalidate();
            }

            // The base event is raised even when disabled, after the cursor and repaint handling.
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Raises the <see cref="MouseEnter" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="MouseEventArgs" /> object containing the event data.
        /// </param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // The hand cursor only appears over enabled links.
            if (Enabled)
            {
                if (Owner != null)
                {
                    if (Owner is VirtualUserControl owner)
                        owner.Cursor = Cursors.Hand;
                    else if (Owner is VirtualCategory c)
                        if (c.Owner is VirtualCategoryPanel p)
                            p.Cursor = Cursors.Hand;
                }

                Invalidate();
            }

            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Raises the <see cref="MouseLeave" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="MouseEventArgs" /> object containing the event data.
        /// </param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Restores the arrow set by OnMouseEnter. This only happens while enabled.
            if (Enabled)
            {
                if (Owner != null)
                {
                    if (Owner is VirtualUserControl owner)
                        owner.Cursor = Cursors.Arrow;
                    else if (Owner is VirtualCategory c)
                        if (c.Owner is VirtualCategoryPanel p)
                            p.Cursor = Cursors.Arrow;
                }

                Invalidate();
            }

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Raises the <see cref="MouseUp" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="MouseEventArgs" /> object containing the event data.
        /// </param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Pressing ends here, so the arrow is restored and the HotColor tint repainted away.
            if (Enabled)
            {
                if (Owner != null)
                {
                    if (Owner is VirtualUserControl owner)
                        owner.Cursor = Cursors.Arrow;
                    else if (Owner is VirtualCategory c)
                        if (c.Owner is VirtualCategoryPanel p)
                            p.Cursor = Cursors.Arrow;
                }

                Invalidate();
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawBackgroundChanged" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="EventArgs" /> object containing the event data.
        /// </param>
        protected virtual void OnDrawBackgroundChanged(EventArgs e)
        {
            // Raised only when there are subscribers.
            if (DrawBackgroundChanged != null)
                DrawBackgroundChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HotColorChanged" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="EventArgs" /> object containing the event data.
        /// </param>
        protected virtual void OnHotColorChanged(EventArgs e)
        {
            if (HotColorChanged != null)
                HotColorChanged(this, e);
        }
    }
}
