namespace SolnoTia.Frontend
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using SolnoTia.Backend;

    /// <summary>
    /// Represents a virtual ID card
    /// </summary>
    public class VirtualIDCard : VirtualPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualIDCard" /> class
        /// </summary>
        public VirtualIDCard()
        {
        }

        /// <summary>
        /// Draws the <see cref="VirtualPanel" /> by using the specified <see cref="Graphics" /> object at the specified location.
        /// </summary>
        /// <param name="g">
        /// <see cref="Graphics" /> object used to paint the control.
        /// </param>
        /// <param name="offset">
        /// <see cref="Point" /> to paint the control.
        /// </param>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                // Nothing is drawn when hidden, fully transparent or empty.
                if (!Visible || Alpha.Equals(0) || Bounds.IsEmpty)
                    return;

                Global.AdjustGraphicsParams(g);
                // Clears the whole surface of g to white, not just the card area.
                g.Clear(Color.White);

                // Subtracting Bounds places the card at offset on g. Alpha below 1 counts as
                // buffered, which skips the translucent white underlay.
                Draw(g, new Point(-Bounds.X + offset.X, -Bounds.Y + offset.Y), Alpha < 1);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Draws the <see cref="VirtualPanel" />
        /// </summary>
        /// <param name="g">
        /// <see cref="Graphics" /> used to paint
        /// </param>
        /// <param name="offset">
        /// <see cref="Point" /> to paint the object.
        /// </param>
        /// <param name="buffered">
        /// Indicates what double buffering is being used.
        /// </param>
        public override void Draw(Graphics g, Point offset, bool buffered)
        {
            try
            {
                var de = new VirtualDrawEventArgs(g, offset, buffered);
                var curveAngle = Convert.ToSingle(28);
                var pathToDraw = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
                // Children draw shifted by -5,-5 into a buffer that is placed at +5,+5. For
                // example, a child at (5,5) lands at buffer (0,0) and ends up at card (5,5).
                var rectDrawPadded = new Rectangle(-5, -5, pathToDraw.Width + 5, pathToDraw.Height + 5);
                var rectDrawBuffered = new Rectangle(pathToDraw.X + 5, pathToDraw.Y + 5, pathToDraw.Width - 10, pathToDraw.Height - 10);
                
                // The unbuffered pass lays a 200-alpha white underlay under the rounded fill.
                if (!buffered)
                {
                    using (var backgroundBrush = new SolidBrush(Color.FromArgb(200, Color.White)))
                        g.FillRectangle(backgroundBrush, pathToDraw);
                }

                using (var bluePathBrush = new SolidBrush(BackColor))
                    Global.FillRoundedRectangle(g, pathToDraw, bluePathBrush, curveAngle);

                using (var bb = BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, rectDrawBuffered.Width, rectDrawBuffered.Height)))
                using (var buffer = new Bitmap(rectDrawBuffered.Width, rectDrawBuffered.Height, bb.Graphics))
                using (var bufferedGraphicObj = Graphics.FromImage(buffer))
                {
                    // Before/after draw handlers receive the buffer graphics, so anything they
                    // draw is also clipped to the inner rectangle.
                    de = new VirtualDrawEventArgs(bb.Graphics, offset, buffered);
                    Global.AdjustGraphicsParams(bb.Graphics);

                    using (var buttonBrush = new SolidBrush(BackColor))
                        bb.Graphics.FillRectangle(buttonBrush, rectDrawPadded);

                    OnBeforeDraw(de);
                    foreach (VirtualControl control in VirtualControls)
                        control.Draw(bb.Graphics, new Point(rectDrawPadded.X, rectDrawPadded.Y));

                    OnAfterDraw(de);
                    // The buffer is copied into the bitmap, which is then drawn onto g with the
                    // card's Alpha.
                    bb.Render(bufferedGraphicObj);

                    Global.DrawImage(g, buffer, rectDrawBuffered, Color.White, Alpha, rectDrawBuffered.Width, rectDrawBuffered.Height);
                }
            }
            catch (Win32Exception ex)
            {
                // Win32 failures are logged by message only.
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, "Draw", false);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }
    }
}
