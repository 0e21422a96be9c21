/*
 * A modal overlay that tells the user their subscription has expired and offers a renew button,
 * four checked feature boxes and a close button. Show snapshots the parent's current rendering,
 * blurs it by shrinking and re-enlarging it, turns off the parent's scrolling and makes the
 * overlay visible. Draw paints a gray veil, a drop shadow and a rounded card over that snapshot.
 * It then composes the card's text and child controls off-screen and blends them in at the current
 * Alpha. Hide reverses this: it restores parent scrolling, disposes both snapshot bitmaps and
 * raises the hidden event, so Show must run again before the blurred backdrop reappears.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Windows.Forms;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public class VirtualExpiredDialog : VirtualPanel
    {
        #region Contructor & Destructor
        
        /// <summary>
        /// Builds the child controls at fixed pixel positions and registers each in
        /// VirtualControls, which the buffered Draw walks to paint them. Fonts are not assigned
        /// here, so UpdateFonts has to be called separately. Any exception during construction is
        /// swallowed, which can leave later controls uninitialised.
        /// </summary>
        public VirtualExpiredDialog()
        {
            try
            {
                Amount = 0.25f;

                #region VirtualButton

                // The close button's bounds sit in the same card-relative coordinate space that
                // Draw uses when it paints VirtualControls.
                p_ButtonClose = new VirtualButton();
                p_ButtonClose.BackColor = Global.ControlColorLight;
                p_ButtonClose.ForeColor = Color.Black;
                p_ButtonClose.Image = global::SolnoTia.Properties.Resources.Close;
                p_ButtonClose.MouseClick += p_ButtonClose_MouseClick;
                p_ButtonClose.SetBounds(617, 120, 32, 32);
                VirtualControls.Add(p_ButtonClose);

                #endregion

                #region Others

                // The icon stays hidden until Show makes it visible and centres it against the
                // current Width.
                p_Icon = new VirtualIcon(IconTypes.Expired);
                p_Icon.Visible = false;
                VirtualControls.Add(p_Icon);

                // Every feature box starts checked, and its CheckedChanged handler keeps setting
                // it back to true.
                p_CheckEveryDevice = new VirtualCheckBox();
                p_CheckEveryDevice.Checked = true;
                p_CheckEveryDevice.CheckedChanged += p_CheckEveryDevice_CheckedChanged;
                p_CheckEveryDevice.ForeColor = Color.Black;
                p_CheckEveryDevice.SetBounds(410, 340, 276, 30);
                p_CheckEveryDevice.Text = @"Apps for Every Device";
                VirtualControls.Add(p_CheckEveryDevice);

                p_CheckAdBlocking = new VirtualCheckBox();
                p_CheckAdBlocking.Checked = true;
                p_CheckAdBlocking.CheckedChanged += p_CheckAdBlocking_CheckedChanged;
                p_CheckAdBlocking.ForeColor = Color.Black;
                p_CheckAdBlocking.SetBounds(410, 380, 276, 30);
                // The doubled ampersand keeps a single "&" visible, assuming the check box text
                // follows the usual WinForms mnemonic rule.
                p_CheckAdBlocking.Text = @"Ad && Malware Blocking";
                VirtualControls.Add(p_CheckAdBlocking);

                p_CheckUnlimited = new VirtualCheckBox();
                p_CheckUnlimited.Checked = true;
                p_CheckUnlimited.CheckedChanged += p_CheckUnlimited_CheckedChanged;
                p_CheckUnlimited.ForeColor = Color.Black;
                p_CheckUnlimited.SetBounds(410, 420, 276, 30);
                p_CheckUnlimited.Text = @"Unlimited Devices";
                VirtualControls.Add(p_CheckUnlimited);

                p_CheckSupport = new VirtualCheckBox();
                p_CheckSupport.Checked = true;
                p_CheckSupport.CheckedChanged += p_CheckSupport_CheckedChanged;
                p_CheckSupport.ForeColor = Color.Black;
                p_CheckSupport.SetBounds(410, 460, 276, 30);
                p_CheckSupport.Text = @"24/7 Customer Support";
                VirtualControls.Add(p_CheckSupport);

                p_ButtonRenew = new VirtualButton();
                p_ButtonRenew.BackColor = Global.ButtonColor2;
                p_ButtonRenew.DisabledColor = Color.White;
                p_ButtonRenew.DrawBackground = true;
                p_ButtonRenew.ForeColor = Color.White;
                p_ButtonRenew.Image = global::SolnoTia.Properties.Resources.Renew;
                p_ButtonRenew.MouseClick += p_ButtonRenew_MouseClick;
                p_ButtonRenew.SetBounds(348, 516, 301, 50);
                p_ButtonRenew.Text = "Renew";
                VirtualControls.Add(p_ButtonRenew);

                // Both snapshot bitmaps start null, so Draw skips the backdrop and blur layers
                // until Show fills them.
                p_BackgroundImage = null;
                p_BlurredImage = null;

                #endregion
            }
            catch { }
        }
        /// <summary>
        /// Only delegates to the base class. The snapshot bitmaps are released in Hide, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Top-level paint entry, which skips all work when the overlay is hidden, fully
        /// transparent or has empty bounds. It draws the unblurred parent snapshot at the current
        /// Alpha, then hands off to the buffered overload. That overload gets an offset with
        /// Bounds' location subtracted, and it buffers whenever Alpha is below 1.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Alpha.Equals(0f) || Bounds.IsEmpty)
                    return;

                Global.AdjustGraphicsParams(g);

                if (p_BackgroundImage != null)
                {
                    Global.DrawImage(g, p_BackgroundImage,
                        new Rectangle(0, 0, p_BackgroundImage.Width, p_BackgroundImage.Height), Color.White, Alpha,
                        p_BackgroundImage.Width, p_BackgroundImage.Height);
                }

                Draw(g, new Point(offset.X - Bounds.X, offset.Y - Bounds.Y), Alpha < 1f);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }
        /// <summary>
        /// Paints the dimming veil, shadow and card background directly onto g. It then renders the
        /// title, body text and child controls into an off-screen buffer sized to the inset card,
        /// and blends that image onto the card at Alpha.
        /// </summary>
        public override void Draw(Graphics g, Point offset, bool buffered)
        {
            try
            {
                var e = new VirtualDrawEventArgs(g, offset, buffered);
                var bounds = GetBounds(offset);
                // rect is the card in buffer-local coordinates, pushed 5 px up and left. rect2 is
                // the on-screen card inset by 5 px on every side. With a 340x485 card at
                // (330,100), rect is (-5,-5,345,490) and rect2 is (335,105,330,475).
                var rect = new Rectangle(-5, -5, bounds.Width + 5, bounds.Height + 5);
                var rect2 = new Rectangle(bounds.X + 5, bounds.Y + 5, bounds.Width - 10, bounds.Height - 10);
                var r = 28f;

                #region Full

                // The veil's alpha scales with the fade: Alpha 0.25 gives 200 × 0.25 = 50, and
                // Alpha 1 gives 200.
                using (var brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(200f * Alpha), Color.Gray)))
                {
                    g.FillRectangle(brush, 0, 0, Width, Height);
                }

                #endregion

                #region Background

                Global.DrawShadow(g, new RectangleF(bounds.X + 6, bounds.Y + 20, bounds.Width - 12, bounds.Height - 3),
                    Color.Black, 20f);

                // The blurred snapshot, used as a texture, fills the rounded card so the page
                // behind appears frosted through it. The gradient on top, with alpha 240 at both
                // ends, lets only a little of it show.
                if (p_BlurredImage != null)
                {
                    using (var textureBrush = new TextureBrush(p_BlurredImage))
                    {
                        Global.FillRoundedRectangle(g, bounds, textureBrush, r);
                    }
                }

                using (var linearGradientBrush = new LinearGradientBrush(bounds, Color.FromArgb(240, Color.White),
                    Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                {
                    Global.FillRoundedRectangle(g, bounds, linearGradientBrush, r);
                }

                #endregion

                #region Foreground

                // The buffer covers just rect2's size. Everything in this block is drawn in buffer
                // coordinates and copied into image before it is blended onto the card.
                using (var graphics =
                    BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, rect2.Width, rect2.Height)))
                {
                    using (var image = new Bitmap(rect2.Width, rect2.Height, graphics.Graphics))
                    {
                        using (var imageGraphics = Graphics.FromImage(image))
                        {
                            // The event args are rebuilt so OnBeforeDraw and OnAfterDraw handlers
                            // draw into the off-screen buffer, not the screen.
                            e = new VirtualDrawEventArgs(graphics.Graphics, offset, buffered);

                            Global.AdjustGraphicsParams(graphics.Graphics);

                            if (p_BlurredImage != null)
                            {
                                // The blurred snapshot is shifted by the card's position so its
                                // pixels line up with what lies behind the card on screen.
                                Global.DrawImage(graphics.Graphics, p_BlurredImage,
                                    new Rectangle(-bounds.X + rect.X + offset.X, -bounds.Y + rect.Y + offset.Y,
                                        p_BlurredImage.Width, p_BlurredImage.Height), Color.White, Alpha,
                                    p_BlurredImage.Width, p_BlurredImage.Height);
                            }

                            using (var linearGradientBrush2 = new LinearGradientBrush(rect,
                                Color.FromArgb(240, Color.White),
                                Color.FromArgb(240, BackColor),
                                LinearGradientMode.Vertical))
                            {
                                graphics.Graphics.FillRectangle(linearGradientBrush2, rect);
                            }

                            OnBeforeDraw(e);

                            Global.DrawString(graphics.Graphics, "Subscription expired", Font, ForeColor,
                                new Rectangle(rect.X + 20, rect.Y + 20, rect.Width - 43, 32), StringAlignment.Center,
                                StringAlignment.Center, true, false, false);

                            // Text is set by Show to the inactive-account message. The title above
                            // is always drawn, even when Text is empty.
                            if (!string.IsNullOrEmpty(Text))
                            {
                                Global.DrawString(graphics.Graphics, Text, Font, ForeColor,
                                    new Rectangle(rect.X + 20, rect.Y + 160, rect.Width - 41, 32),
                                    StringAlignment.Center, StringAlignment.Center, true, false, false);
                            }

                            // Children are drawn with the same shifted offset as the blurred
                            // image, so their fixed SetBounds positions land relative to the card.
                            foreach (var virtualControl in VirtualControls)
                            {
                                virtualControl.Draw(graphics.Graphics,
                                    new Point(-bounds.X + rect.X + offset.X, -bounds.Y + rect.Y + offset.Y));
                            }

                            OnAfterDraw(e);

                            // The buffer must be rendered into image before the DrawImage call
                            // below, or the card would show an empty bitmap.
                            graphics.Render(imageGraphics);

                            Global.DrawImage(g, image, rect2, Color.White, Alpha, rect2.Width,
                                rect2.Height);
                        }
                    }
                }

                #endregion
            }
            catch (Win32Exception ex)
            {
                // Win32 failures, such as GDI resource errors during buffer allocation, are logged
                // as a message only. Any other exception is logged with its full details.
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false);
            }
            catch (Exception ex2)
            {
                Global.LogEvent(GetType(), ex2);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                // KeyChar is cast to Keys, so carriage return (13) matches Keys.Return and escape
                // (27) matches Keys.Escape. Return hides and still passes the key to the base
                // handler. Escape hides and returns before the base handler runs.
                switch ((Keys)e.KeyChar)
                {
                    case Keys.Return:
                        Hide();
                        break;
                    case Keys.Escape:
                        Hide();
                        return;
                }

                base.OnKeyPress(e);
            }
            catch
            {
            }
        }
        /// <summary>
        /// A click outside the centred card, measured at offset zero in this control's own
        /// coordinates, beeps to show the overlay is modal. The click is still forwarded to the
        /// base handler either way.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (!GetBounds(new Point(0, 0)).Contains(e.Location))
            {
                SystemSounds.Beep.Play();
            }

            base.OnMouseClick(e);
        }

        private void p_ButtonClose_MouseClick(object sender, MouseEventArgs e)
        {
            Hide();
        }
        /// <summary>
        /// Each CheckedChanged raise forces the box back to checked, so these feature boxes act as
        /// display-only ticks.
        /// </summary>
        private void p_CheckEveryDevice_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                p_CheckEveryDevice.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }
        private void p_CheckAdBlocking_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                p_CheckAdBlocking.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }
        private void p_CheckUnlimited_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                p_CheckUnlimited.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }
        private void p_CheckSupport_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                p_CheckSupport.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Opens the account site with the system's default handler for the address, then closes
        /// the overlay. If Process.Start throws, Hide is not reached, because this handler has no
        /// catch.
        /// </summary>
        private void p_ButtonRenew_MouseClick(object sender, MouseEventArgs e)
        {
            Process.Start("https://account.example/");
            Hide();
        }

        /// <summary>
        /// Returns the card rectangle: 340x485, centred horizontally and 100 px from the top, plus
        /// the offset. For Width 1000 and a zero offset, X is 1000/2 − 170 = 330, giving
        /// (330,100,340,485).
        /// </summary>
        public Rectangle GetBounds(Point offset)
        {
            return new Rectangle(offset.X + (Width / 2 - 170), offset.Y + 100, 340, 485);
        }
        /// <summary>
        /// Resets Alpha to 0.25 so a later animated Show starts from the same faded value. It then
        /// re-enables scrolling on whichever parent kinds match and frees both snapshots. Each
        /// parent check is independent, so a parent matching more than one type is updated once for
        /// each match.
        /// </summary>
        public void Hide()
        {
            try
            {
                Alpha = 0.25f;
                Visible = false;

                if (Parent != null)
                {
                    if (Parent is VirtualUserControl vUC && vUC.Visible)
                    {
                        vUC.AutoScroll = true;
                        vUC.Invalidate();
                    }

                    if (Parent is VirtualPanel vP && vP.Visible && vP.Alpha > 0f)
                    {
                        vP.AutoScroll = true;
                        vP.Invalidate();
                    }

                    if (Parent is UI mP && mP.Visible)
                    {
                        mP.AutoScroll = true;
                        // The UI parent uses its two-argument Invalidate overload, as Show does
                        // when it disables scrolling.
                        mP.Invalidate(false, true);
                    }
                }

                // Disposing and nulling the snapshots frees their memory and makes Draw skip the
                // backdrop layers until the next Show.
                if (p_BlurredImage != null)
                {
                    p_BlurredImage.Dispose();
                    p_BlurredImage = null;
                }

                if (p_BackgroundImage != null)
                {
                    p_BackgroundImage.Dispose();
                    p_BackgroundImage = null;
                }

                // Raised after cleanup so handlers see the overlay already invisible and the
                // snapshots gone.
                OnHidden(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }
        /// <summary>
        /// Captures the parent as a bitmap, blurs it and reveals the overlay, either faded in by
        /// TimerShow or shown at once. Without a parent, no snapshot is taken and the overlay shows
        /// over a plain veil.
        /// </summary>
        public void Show(bool animate)
        {
            try
            {
                var empty = Point.Empty;
                var rectangle = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

                if (Parent != null)
                {
                    var vUC = Parent as VirtualUserControl;
                    if (vUC != null && vUC.Visible)
                    {
                        // The parent's scroll is reset to zero and AutoScroll is disabled so the
                        // snapshot and the overlay cover the unscrolled view. Hide turns
                        // AutoScroll back on.
                        rectangle = vUC.Bounds;
                        vUC.HorizontalScroll.Value = 0;
                        vUC.VerticalScroll.Value = 0;

                        vUC.AutoScroll = false;

                        vUC.Invalidate();
                    }

                    var vP = Parent as VirtualPanel;
                    if (vP != null && vP.Visible && vP.Alpha > 0f)
                    {
                        rectangle = vP.Bounds;
                        vP.HorizontalScroll.Value = 0;
                        vP.VerticalScroll.Value = 0;

                        vP.AutoScroll = false;

                        vP.Invalidate();
                    }

                    // Checks run in this order, so when several match, the last matching parent
                    // type sets the snapshot size.
                    if (Parent is UI mP && mP.Visible)
                    {
                        rectangle = mP.Bounds;
                        mP.HorizontalScroll.Value = 0;
                        mP.VerticalScroll.Value = 0;

                        mP.AutoScroll = false;

                        mP.UpdateBounds(true);

                        mP.Invalidate(false, true);
                    }

                    // Both snapshots share the chosen parent's size. Any bitmaps left from an
                    // earlier Show without a Hide are overwritten here, not disposed.
                    p_BackgroundImage = new Bitmap(rectangle.Width, rectangle.Height);
                    p_BlurredImage = new Bitmap(rectangle.Width, rectangle.Height);

                    using (var graphics = Graphics.FromImage(p_BackgroundImage))
                    {
                        Global.AdjustGraphicsParams(graphics);

                        if (vUC != null && vUC.Visible)
                        {
                            vUC.Draw(graphics, empty);
                        }

                        if (vP != null && vP.Visible && vP.Alpha > 0f)
                        {
                            vP.Draw(graphics, empty);
                        }

                        // Only VirtualIDCard and VirtualCategoryPanel children are painted into
                        // the snapshot. Other child controls are left out of the blurred backdrop.
                        foreach (Control control in Parent.Controls)
                        {
                            if (control is VirtualIDCard)
                            {
                                (control as VirtualIDCard).Draw(graphics, empty, true);
                            }

                            if (control is VirtualCategoryPanel tmp)
                            {
                                // rectangle is reused here as the panel's local size. This does
                                // not affect the snapshot bitmaps, which were already created.
                                rectangle = new Rectangle(0, 0, tmp.Bounds.Width, tmp.Bounds.Height);

                                var rect = new Rectangle(tmp.Bounds.X + empty.X, tmp.Bounds.Y + empty.Y, rectangle.Width,
                                    rectangle.Height);

                                using (var graphics2 = BufferedGraphicsManager.Current.Allocate(graphics, rectangle))
                                {
                                    using (var image = new Bitmap(rectangle.Width, rectangle.Height,
                                        graphics2.Graphics))
                                    {
                                        using (var imageGraphics = Graphics.FromImage(image))
                                        {
                                            Global.AdjustGraphicsParams(graphics2.Graphics);

                                            // The category panel is drawn into its own buffer and
                                            // copied into the snapshot at the panel's position,
                                            // offset by empty, which is always zero here.
                                            tmp.Draw(graphics2.Graphics, new Point(empty.X, empty.Y), Alpha < 1f);

                                            graphics2.Render(imageGraphics);

                                            Global.DrawImage(graphics, image, rect, Color.White, 1f,
                                                rectangle.Width, rectangle.Height);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The blur comes from scaling down by 8 and back up with the graphics settings
                    // from AdjustGraphicsParams. For example, an 800x600 snapshot becomes 100x75,
                    // then is stretched back to 800x600.
                    using (var bitmap =
                        new Bitmap(p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8))
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            Global.AdjustGraphicsParams(graphics);
                            Global.DrawImage(graphics, p_BackgroundImage,
                                new Rectangle(0, 0, p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8),
                                Color.White, 1f, p_BackgroundImage.Width, p_BackgroundImage.Height);
                        }

                        using (var graphics = Graphics.FromImage(p_BlurredImage))
                        {
                            Global.AdjustGraphicsParams(graphics);
                            graphics.DrawImage(bitmap, 0, 0, p_BlurredImage.Width, p_BlurredImage.Height);
                        }
                    }
                }

                // This body text is drawn below the title by the buffered Draw. It replaces any
                // Text set before Show.
                Text = $"It looks like your account is not active.{Environment.NewLine}Please visit our website or contact our support team to renew your account.";

                // Animated shows start at 0.25, the same value Hide leaves. TimerShow is started
                // below to carry the fade from there.
                if (animate)
                {
                    Alpha = 0.25f;
                }
                else
                {
                    Alpha = 1.0f;
                }

                Visible = true;
                BringToFront();

                p_Icon.Visible = true;
                // The icon is centred horizontally at 170 px down. With Width 1000, its 64x64
                // bounds start at x = 500 − 32 = 468.
                p_Icon.SetBounds((Width / 2) - 32, 170, 64, 64);

                // The immediate path sets focus and raises OnShown here. The animated path leaves
                // both to whatever handles TimerShow.
                if (animate)
                {
                    TimerShow.Start();
                }
                else
                {
                    Focused = true;
                    OnShown(EventArgs.Empty);
                }
            }
            catch (Win32Exception ex)
            {
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false);
            }
            catch (Exception ex2)
            {
                Global.LogEvent(GetType(), ex2);
            }
        }

        /// <summary>
        /// Replaces each child's font with a fresh one from Global.InterBold, in pixel units. The
        /// icon and the renew button are bold, at 15 and 16 px, and the check boxes are regular at
        /// 14 px. The fonts that were assigned before are replaced, not disposed.
        /// </summary>
        public void UpdateFonts()
        {
            try
            {
                var unit = GraphicsUnit.Pixel;
                byte charset = 0;

                p_Icon.Font = new Font(Global.InterBold, 15f, FontStyle.Bold, unit, charset);
                p_CheckEveryDevice.Font = new Font(Global.InterBold, 14f, FontStyle.Regular, unit, charset);
                p_CheckAdBlocking.Font = new Font(Global.InterBold, 14f, FontStyle.Regular, unit, charset);
                p_CheckUnlimited.Font = new Font(Global.InterBold, 14f, FontStyle.Regular, unit, charset);
                p_CheckSupport.Font = new Font(Global.InterBold, 14f, FontStyle.Regular, unit, charset);
                p_ButtonRenew.Font = new Font(Global.InterBold, 16f, FontStyle.Bold, unit, charset);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

        #region Fields

        private VirtualButton p_ButtonClose;
        private VirtualIcon p_Icon;
        private VirtualCheckBox p_CheckEveryDevice;
        private VirtualCheckBox p_CheckAdBlocking;
        private VirtualCheckBox p_CheckUnlimited;
        private VirtualCheckBox p_CheckSupport;
        private VirtualButton p_ButtonRenew;

        /// <summary>
        /// Set in Show from the parent's rendering, drawn as-is by the top-level Draw, and released
        /// and nulled in Hide.
        /// </summary>
        private Bitmap p_BackgroundImage;
        /// <summary>
        /// The 1/8-scale blur of the background snapshot, used as the card's texture and its
        /// frosted foreground layer. It shares the background's lifetime.
        /// </summary>
        private Bitmap p_BlurredImage;

        #endregion
    }
}
