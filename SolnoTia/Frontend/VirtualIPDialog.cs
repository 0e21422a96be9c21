/*
 * Shows an overlay card that asks for an IP and a port, and hands the answer back asynchronously
 * as "ip:port", or as an empty string when the user cancels. Show takes a snapshot of the parent's
 * rendering, makes a blurred copy of it and turns off the parent's scrolling. It then makes the
 * dialog visible and awaits a static event. Every way out (OK, Enter, Close, Cancel, Escape)
 * assigns Result, which signals that event, and then calls Hide, which turns scrolling back on and
 * disposes the snapshots. Draw dims the parent, then paints the card through an off-screen buffer:
 * blurred backdrop, gradient, title, description, text-box frames and virtual child controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// The card is always 500x455 pixels, centred horizontally and 120 pixels from the top (see
    /// GetBounds). Its child controls use fixed client coordinates, so they centre on the card only
    /// for one parent width. For example, with Width 1020 the card spans x 260..760, and the
    /// buttons span 280..740, whose centre is the card's centre at 510.
    /// </summary>
    public class VirtualIPDialog : VirtualPanel
    {
        #region Private Fields

        // controls
        private VirtualButton p_ButtonClose;

        /// <summary>
        /// Hidden until Show makes it visible and places it at 476,190.
        /// </summary>
        private VirtualIcon p_Icon;
        private VirtualLabel p_LabelDescription;

        /// <summary>
        /// The two text boxes are real WinForms controls in Controls, not VirtualControls. WinForms
        /// paints them itself, and Draw only paints the rounded frames behind them. They stay
        /// hidden until OnShown.
        /// </summary>
        private CustomTextBox p_TextIP;
        private CustomTextBox p_TextPort;

        private VirtualButton p_ButtonOK;
        private VirtualButton p_ButtonCancel;

        /// <summary>
        /// One event is shared by every instance. The Result setter sets it, and GetResult awaits
        /// it, which is what lets a pending Show return.
        /// </summary>
        private static readonly AsyncAutoResetEvent g_DialogComplete = new AsyncAutoResetEvent();

        /// <summary>
        /// Parent rendering captured by Show at the parent's size. Draw paints it at the origin,
        /// and Hide disposes it and sets it to null.
        /// </summary>
        private Bitmap p_BackgroundImage;

        /// <summary>
        /// Downscaled and re-enlarged copy of the background snapshot, used as the card's frosted
        /// backdrop.
        /// </summary>
        private Bitmap p_BlurredImage;

        /// <summary>
        /// Empty means cancelled or not yet answered. Show clears it before each run, so the
        /// setter's change check accepts the next answer.
        /// </summary>
        private string p_Result;

        /// <summary>
        /// Reset when GetResult starts waiting; the Result setter logs the time elapsed since then.
        /// </summary>
        private DateTime p_StartTime;

        /// <summary>
        /// Set only through Show, and drawn centred at the top of the card.
        /// </summary>
        private string p_Title;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Builds the child controls at fixed pixel positions. Everything runs inside a try whose
        /// catch block is empty, so a failure part-way leaves the later fields unset without any
        /// report.
        /// </summary>
        public VirtualIPDialog()
        {
            try
            {
                // configure local ui
                Amount = 0.25f;

                p_ButtonClose = new VirtualButton();
                p_ButtonClose.BackColor = Global.ControlColorLight;
                p_ButtonClose.ForeColor = Color.Black;
                p_ButtonClose.Image = Resources.Close;
                p_ButtonClose.MouseClick += new MouseEventHandler(p_ButtonClose_MouseClick);
                p_ButtonClose.SetBounds(690, 140, 32, 32);
                VirtualControls.Add(p_ButtonClose);

                // configure suggestion ui
                p_Icon = new VirtualIcon(IconTypes.ExcludedIPs);
                p_Icon.Visible = false;
                VirtualControls.Add(p_Icon);

                p_LabelDescription = new VirtualLabel();
                p_LabelDescription.Alignment = StringAlignment.Near;
                p_LabelDescription.ForeColor = Global.LabelColor;
                p_LabelDescription.SetBounds(280, 330, 460, 32);
                // Fixed text; no code here changes it.
                p_LabelDescription.Text = "Coming soon!";
                VirtualControls.Add(p_LabelDescription);

                p_TextIP = new CustomTextBox();
                p_TextIP.BackColor = Global.ControlColorLight;
                p_TextIP.BorderStyle = BorderStyle.None;
                p_TextIP.ForeColor = Color.Black;
                // Allows up to 100 characters in the address box.
                p_TextIP.MaxLength = 100;
                p_TextIP.SetBounds(283, 363, 454, 20);
                p_TextIP.Visible = false;
                p_TextIP.TextChanged += new EventHandler(p_TextIP_TextChanged);
                Controls.Add(p_TextIP);

                p_TextPort = new CustomTextBox();
                p_TextPort.BackColor = Global.ControlColorLight;
                p_TextPort.BorderStyle = BorderStyle.None;
                p_TextPort.ForeColor = Color.Black;
                // Five characters fit every port up to 65535 as well as the default text "Any".
                p_TextPort.MaxLength = 5;
                p_TextPort.SetBounds(283, 393, 454, 20);
                p_TextPort.Visible = false;
                p_TextPort.TextChanged += new EventHandler(p_TextPort_TextChanged);
                Controls.Add(p_TextPort);

                p_ButtonOK = new VirtualButton();
                p_ButtonOK.BackColor = Global.ButtonColor2;
                p_ButtonOK.DisabledColor = Color.White;
                p_ButtonOK.DrawBackground = true;
                // Starts disabled. The TextChanged handlers enable it once both boxes hold
                // non-whitespace text. Because Show puts "Any" in the port box, typing an address
                // alone is enough.
                p_ButtonOK.Enabled = false;
                p_ButtonOK.ForeColor = Color.White;
                p_ButtonOK.MouseClick += new MouseEventHandler(p_ButtonOK_MouseClick);
                p_ButtonOK.SetBounds(280, 506, 225, 50);
                VirtualControls.Add(p_ButtonOK);

                p_ButtonCancel = new VirtualButton();
                // Darkens the control colour by 30 to set Cancel apart from the primary OK button.
                p_ButtonCancel.BackColor = Global.Darken(Global.ControlColor, 30);
                p_ButtonCancel.DrawBackground = true;
                p_ButtonCancel.ForeColor = Color.Black;
                p_ButtonCancel.MouseClick += new MouseEventHandler(p_ButtonCancel_MouseClick);
                p_ButtonCancel.SetBounds(515, 506, 225, 50);
                VirtualControls.Add(p_ButtonCancel);

                // assign object instances
                p_BackgroundImage = null;
                p_BlurredImage = null;
                p_Result = string.Empty;
                // Gives the elapsed-time log a start point even before GetResult first runs.
                p_StartTime = DateTime.UtcNow;
                p_Title = string.Empty;
            }
            catch
            { }
        }

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// Raised from the Result setter after the waiter has been signalled, and only when the
        /// value was accepted.
        /// </summary>
        public event EventHandler ResultChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Read by callers after the dialog closes. Only code in the same assembly can set it.
        /// </summary>
        public string Result
        {
            get
            {
                return p_Result;
            }
            internal set
            {
                // Accepts the value when the stored result is empty or different from it. So an
                // empty result is always accepted, while assigning the same non-empty answer twice
                // signals only once.
                if (string.IsNullOrEmpty(p_Result) || !p_Result.Equals(value))
                {
                    p_Result = value;
                    // Measures how long the user took, from the p_StartTime set in GetResult.
                    TimeSpan timeSpan = DateTime.UtcNow - p_StartTime;
                    Global.LogEvent(GetType(), "Resuming " + Thread.CurrentThread.Name + " thread, Elapsed time: " + Universal.ConvertTime(timeSpan, true, true, ""), false, false, false, "Result", false);
                    Global.LogEvent(GetType(), "Dialog result: " + p_Result, false, false, false, "Result", false);
                    // Releases the awaiting GetResult before subscribers of ResultChanged are
                    // notified.
                    g_DialogComplete.Set();
                    OnResultChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Exposes the address box so callers can adjust it directly.
        /// </summary>
        public CustomTextBox TextIP
        {
            get
            {
                return p_TextIP;
            }
        }

        /// <summary>
        /// Exposes the port box; Show overwrites its text with "Any" on each run.
        /// </summary>
        public CustomTextBox TextPort
        {
            get
            {
                return p_TextPort;
            }
        }

        public string Title
        {
            get
            {
                return p_Title;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Draws nothing when hidden, fully transparent or empty-bounded. Otherwise it paints the
        /// background snapshot at the panel's origin with the current Alpha and then hands over to
        /// the buffered overload. That offset is shifted by minus Bounds, and buffered is true
        /// while the dialog is still fading (Alpha below 1).
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (Visible == false || Alpha.Equals(0.0f) || Bounds.IsEmpty)
                {
                    return;
                }
                Global.AdjustGraphicsParams(g);
                if (p_BackgroundImage != null)
                {
                    Global.DrawImage(g, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width, p_BackgroundImage.Height), Color.White, Alpha, p_BackgroundImage.Width, p_BackgroundImage.Height);
                }
                Draw(g, new Point(-Bounds.X + offset.X, -Bounds.Y + offset.Y), Alpha < 1.0f);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Layers from back to front: grey dim over the whole panel, drop shadow, blurred backdrop
        /// clipped to a rounded card, a translucent gradient, and then a buffered composite of the
        /// card's contents, drawn with Alpha.
        /// </summary>
        public override void Draw(Graphics g, Point offset, bool buffered)
        {
            try
            {
                // define local objects
                VirtualDrawEventArgs ve = new VirtualDrawEventArgs(g, offset, buffered);

                // bounds is the card; bounds2 starts at -5,-5 and is 5 pixels larger, to cover the
                // buffer with a margin; bounds3 insets the card by 5 pixels on each side. For the
                // 500x455 card, bounds3 is 490x445 and bounds2 is (-5,-5,505,460).
                Rectangle bounds = GetBounds(offset);
                Rectangle bounds2 = new Rectangle(-5, -5, bounds.Width + 5, bounds.Height + 5);
                Rectangle bounds3 = new Rectangle(bounds.X + 5, bounds.Y + 5, bounds.Width - 10, bounds.Height - 10);
                float cornerSize = 28f;

                // draw dim layer
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(200f * Alpha), Color.Gray)))
                {
                    g.FillRectangle(brush, 0, 0, Width, Height);
                }

                // draw shadow layer
                Global.DrawShadow(g, new RectangleF(bounds.X + 6, bounds.Y + 20, bounds.Width - 12, bounds.Height - 3), Color.Black, 20f);

                // draw image layer
                if (p_BlurredImage != null)
                {
                    using (TextureBrush brush = new TextureBrush(p_BlurredImage))
                    {
                        Global.FillRoundedRectangle(g, bounds, brush, cornerSize);
                    }
                }

                // draw additional layer
                using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(bounds, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                {
                    Global.FillRoundedRectangle(g, bounds, linearGradientBrush, cornerSize);
                }

                // allocate a block of memory for buffering the form
                using (BufferedGraphics bufferedGraphics = BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, bounds3.Width, bounds3.Height)))
                {
                    // draw the form to the buffer
                    using (Bitmap bitmap = new Bitmap(bounds3.Width, bounds3.Height, bufferedGraphics.Graphics))
                    {
                        using (Graphics g2 = Graphics.FromImage(bitmap))
                        {
                            // define local objects
                            ve = new VirtualDrawEventArgs(bufferedGraphics.Graphics, offset, buffered);

                            // draw content
                            Global.AdjustGraphicsParams(bufferedGraphics.Graphics);
                            if (p_BlurredImage != null)
                            {
                                // Shifts the blurred snapshot by minus the card position and the
                                // 5-pixel margin. The buffer then shows the slice of the blur
                                // lying under the card.
                                Global.DrawImage(bufferedGraphics.Graphics, p_BlurredImage, new Rectangle(-bounds.X + bounds2.X + offset.X, -bounds.Y + bounds2.Y + offset.Y, p_BlurredImage.Width, p_BlurredImage.Height), Color.White, Alpha, p_BlurredImage.Width, p_BlurredImage.Height);
                            }

                            // draw additional layer
                            using (LinearGradientBrush brush = new LinearGradientBrush(bounds2, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                            {
                                bufferedGraphics.Graphics.FillRectangle(brush, bounds2);
                            }

                            // trigger before draw event
                            OnBeforeDraw(ve);

                            // draw title
                            if (!string.IsNullOrEmpty(p_Title))
                            {
                                // Title band: 32 pixels high, 20 pixels in from the card's top and
                                // sides.
                                Global.DrawString(bufferedGraphics.Graphics, p_Title, Font, ForeColor, new Rectangle(bounds2.X + 20, bounds2.Y + 20, bounds2.Width - 41, 32), StringAlignment.Center, StringAlignment.Center, true, false, false, null);
                            }

                            // draw description
                            if (!string.IsNullOrEmpty(Text))
                            {
                                // The description uses the base Text property, which Show sets,
                                // and sits 160 pixels below the top.
                                Global.DrawString(bufferedGraphics.Graphics, Text, Font, ForeColor, new Rectangle(bounds2.X + 20, bounds2.Y + 160, bounds2.Width - 41, 32), StringAlignment.Center, StringAlignment.Center, true, false, false, null);
                            }

                            // draw fill colors
                            using (SolidBrush brush = new SolidBrush(Global.ControlColorLight))
                            {
                                if (p_TextIP.Visible)
                                {
                                    // Converts the text box's client position to card-relative
                                    // coordinates. The fill extends 8 pixels up and left and is 6
                                    // pixels larger than the box.
                                    Global.FillRoundedRectangle(bufferedGraphics.Graphics, new RectangleF(p_TextIP.Left - bounds.X - 8, p_TextIP.Top - bounds.Y - 8, p_TextIP.Width + 6, p_TextIP.Height + 6), brush, 16);
                                }
                                if (p_TextPort.Visible)
                                {
                                    Global.FillRoundedRectangle(bufferedGraphics.Graphics, new RectangleF(p_TextPort.Left - bounds.X - 8, p_TextPort.Top - bounds.Y - 8, p_TextPort.Width + 6, p_TextPort.Height + 6), brush, 16);
                                }
                            }

                            // draw outline colors
                            using (Pen pen = new Pen(Global.DisabledColor))
                            {
                                if (p_TextIP.Visible)
                                {
                                    // The outline is one pixel larger than the fill on every side,
                                    // so it frames the fill rather than covering it.
                                    Global.DrawRoundedRectangle(bufferedGraphics.Graphics, new RectangleF(p_TextIP.Left - bounds.X - 9, p_TextIP.Top - bounds.Y - 9, p_TextIP.Width + 8, p_TextIP.Height + 8), pen, 16);
                                }
                                if (p_TextPort.Visible)
                                {
                                    Global.DrawRoundedRectangle(bufferedGraphics.Graphics, new RectangleF(p_TextPort.Left - bounds.X - 9, p_TextPort.Top - bounds.Y - 9, p_TextPort.Width + 8, p_TextPort.Height + 8), pen, 16);
                                }
                            }

                            // draw controls
                            foreach (VirtualControl control in VirtualControls)
                            {
                                // Child controls hold absolute client coordinates, so they get the
                                // same shift as the blur. For example, the close button at x 690
                                // with Width 1020 lands at 690-260-5 = 425 inside the 490-wide
                                // buffer.
                                control.Draw(bufferedGraphics.Graphics, new Point(-bounds.X + bounds2.X + offset.X, -bounds.Y + bounds2.Y + offset.Y));
                            }

                            // trigger after draw event
                            OnAfterDraw(ve);

                            // render graphics
                            bufferedGraphics.Render(g2);
                            Global.DrawImage(g, bitmap, bounds3, Color.White, Alpha, bounds3.Width, bounds3.Height);
                        }
                    }
                }
            }
            catch (Win32Exception ex)
            {
                // Win32 errors are logged by message only; all other errors are logged with their
                // exception.
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, "Draw", false);
            }
            catch (Exception ex2)
            {
                Global.LogEvent(GetType(), ex2, false, true, true, "Draw");
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                bool setHandled = false;
                // The character is cast to Keys: carriage return (13) matches Keys.Return and
                // escape (27) matches Keys.Escape.
                switch ((Keys) e.KeyChar)
                {
                    case Keys.Return:
                        // Enter submits the boxes' contents without the OK button's non-empty
                        // check. An empty address therefore yields ":Any".
                        Result = p_TextIP.Text + ":" + p_TextPort.Text;
                        Hide();
                        break;

                    case Keys.Escape:
                        Result = string.Empty;
                        Hide();
                        // Escape returns before the base handler; Enter falls through to it.
                        return;
                }
                if (!setHandled)
                {
                    base.OnKeyPress(e);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// A click outside the card only plays a beep; it is still passed on to the base handler.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            Rectangle bounds = GetBounds(new Point(0, 0));
            if (!bounds.Contains(e.Location))
            {
                System.Media.SystemSounds.Beep.Play();
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// The text boxes appear here rather than in Show, so with animation they show up only once
        /// OnShown runs. The address box then takes focus.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            p_TextIP.Visible = true;
            p_TextPort.Visible = true;
            p_TextIP.Focus();
            base.OnShown(e);
        }

        #region Event Handlers

        private void p_ButtonClose_MouseClick(object sender, MouseEventArgs e)
        {
            // Closing counts as a cancel: an empty result, then Hide.
            Result = string.Empty;
            Hide();
        }

        private void p_TextIP_TextChanged(object sender, EventArgs e)
        {
            // Both handlers apply the same rule, so editing either box re-evaluates the OK button.
            p_ButtonOK.Enabled = (!string.IsNullOrWhiteSpace(p_TextIP.Text) && !string.IsNullOrWhiteSpace(p_TextPort.Text));
        }

        private void p_TextPort_TextChanged(object sender, EventArgs e)
        {
            p_ButtonOK.Enabled = (!string.IsNullOrWhiteSpace(p_TextIP.Text) && !string.IsNullOrWhiteSpace(p_TextPort.Text));
        }

        private void p_ButtonOK_MouseClick(object sender, MouseEventArgs e)
        {
            Result = p_TextIP.Text + ":" + p_TextPort.Text;
            Hide();
        }

        private void p_ButtonCancel_MouseClick(object sender, MouseEventArgs e)
        {
            // Same outcome as Close and Escape.
            Result = string.Empty;
            Hide();
        }

        #endregion Event Handlers

        /// <summary>
        /// Centres the 500-pixel card on the panel width. For example, Width 1000 with offset 0
        /// gives (250,120,500,455).
        /// </summary>
        public Rectangle GetBounds(Point offset)
        {
            return new Rectangle(offset.X + (Width / 2 - 250), offset.Y + 120, 500, 455);
        }

        /// <summary>
        /// Resets Alpha to the animation's starting value and hides the dialog and both text boxes.
        /// It then turns scrolling back on for the parent types that Show turned it off for,
        /// disposes the snapshots and raises the hidden event. Handlers assign Result before
        /// calling it.
        /// </summary>
        public void Hide()
        {
            try
            {
                // hide controls
                Alpha = 0.25f;
                Visible = false;
                p_TextIP.Visible = false;
                p_TextPort.Visible = false;

                // determine parent control types
                if (Parent != null)
                {
                    // Each parent check repeats the matching check in Show and applies only when
                    // that parent is visible; the panel case also needs a non-zero Alpha.
                    VirtualUserControl virtualUserControl = Parent as VirtualUserControl;
                    if (virtualUserControl != null)
                    {
                        if (virtualUserControl.Visible)
                        {
                            virtualUserControl.AutoScroll = true;
                            virtualUserControl.Invalidate();
                        }
                    }

                    VirtualPanel virtualPanel = Parent as VirtualPanel;
                    if (virtualPanel != null)
                    {
                        if (virtualPanel.Visible && virtualPanel.Alpha > 0f)
                        {
                            virtualPanel.AutoScroll = true;
                            virtualPanel.Invalidate();
                        }
                    }

                    UI ui = Parent as UI;
                    if (ui != null)
                    {
                        if (ui.Visible)
                        {
                            ui.AutoScroll = true;
                            ui.Invalidate(false, true);
                        }
                    }
                }

                // dispose of image objects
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

                // trigger hidden event
                OnHidden(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "Hide");
            }
        }

        /// <summary>
        /// Resets the dialog's state and takes a snapshot of the parent. It then shows itself, with
        /// or without a fade, and awaits the user's answer, clearing the boxes again before
        /// returning it. Without a parent no snapshot is taken, and Draw simply skips the images.
        /// </summary>
        public async Task<string> Show(bool animate, string text, string title)
        {
            try
            {
                // define local objects
                Point pt = default(Point);
                // Falls back to the dialog's own client area when no parent type below matches.
                Rectangle bounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

                // apply passed in values
                Text = text;

                // reset control values
                p_Result = string.Empty;
                p_Title = title;
                p_TextIP.Text = string.Empty;
                p_TextPort.Text = "Any";

                // process supported parent types
                if (Parent != null)
                {
                    // determine suitable parent control
                    VirtualUserControl virtualUserControl = Parent as VirtualUserControl;
                    if (virtualUserControl != null)
                    {
                        if (virtualUserControl.Visible)
                        {
                            // Each matching visible parent overwrites bounds, so the last match
                            // wins. Its scroll is reset to 0 so that drawing it at point (0,0)
                            // matches what is on screen.
                            bounds = virtualUserControl.Bounds;
                            virtualUserControl.HorizontalScroll.Value = 0;
                            virtualUserControl.VerticalScroll.Value = 0;
                            virtualUserControl.AutoScroll = false;
                            virtualUserControl.Invalidate();
                        }
                    }

                    VirtualPanel virtualPanel = Parent as VirtualPanel;
                    if (virtualPanel != null)
                    {
                        if (virtualPanel.Visible && virtualPanel.Alpha > 0f)
                        {
                            bounds = virtualPanel.Bounds;
                            virtualPanel.HorizontalScroll.Value = 0;
                            virtualPanel.VerticalScroll.Value = 0;
                            virtualPanel.AutoScroll = false;
                            virtualPanel.Invalidate();
                        }
                    }

                    UI ui = Parent as UI;
                    if (ui != null)
                    {
                        if (ui.Visible)
                        {
                            bounds = ui.Bounds;
                            ui.HorizontalScroll.Value = 0;
                            ui.VerticalScroll.Value = 0;
                            ui.AutoScroll = false;
                            ui.UpdateBounds(true);
                            ui.Invalidate(false, true);
                        }
                    }

                    // define new local objects
                    p_BackgroundImage = new Bitmap(bounds.Width, bounds.Height);
                    p_BlurredImage = new Bitmap(bounds.Width, bounds.Height);
                    using (Graphics g = Graphics.FromImage(p_BackgroundImage))
                    {
                        // configure graphics object
                        Global.AdjustGraphicsParams(g);

                        // draw parent control content
                        if (virtualUserControl != null && virtualUserControl.Visible)
                        {
                            // draw parent control
                            virtualUserControl.Draw(g, pt);
                        }
                        if (virtualPanel != null && virtualPanel.Visible && virtualPanel.Alpha > 0f)
                        {
                            // draw parent control
                            virtualPanel.Draw(g, pt);
                        }

                        // process sibling controls
                        foreach (Control control in Parent.Controls)
                        {
                            // determine control type
                            VirtualIDCard virtualIDCard = control as VirtualIDCard;
                            if (virtualIDCard != null)
                            {
                                // draw the sibling control
                                virtualIDCard.Draw(g, pt, true);
                            }

                            // determine control type
                            VirtualCategoryPanel virtualCategoryPanel = control as VirtualCategoryPanel;
                            if (virtualCategoryPanel != null)
                            {
                                // define local objects
                                bounds = new Rectangle(0, 0, virtualCategoryPanel.Bounds.Width, virtualCategoryPanel.Bounds.Height);
                                Rectangle destination = new Rectangle(virtualCategoryPanel.Bounds.X + pt.X, virtualCategoryPanel.Bounds.Y + pt.Y, bounds.Width, bounds.Height);

                                // allocate a block of memory for buffering the form
                                using (BufferedGraphics bufferedGraphics = BufferedGraphicsManager.Current.Allocate(g, bounds))
                                {
                                    // draw the form to the buffer
                                    using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height, bufferedGraphics.Graphics))
                                    {
                                        using (Graphics g2 = Graphics.FromImage(bitmap))
                                        {
                                            // draw content
                                            Global.AdjustGraphicsParams(bufferedGraphics.Graphics);
                                            virtualCategoryPanel.Draw(bufferedGraphics.Graphics, new Point(pt.X, pt.Y), Alpha < 1.0f);

                                            // render graphics
                                            bufferedGraphics.Render(g2);
                                            // Places the buffered image of the category panel at
                                            // its own position in the snapshot, at full opacity.
                                            Global.DrawImage(g, bitmap, destination, Color.White, 1.0f, bounds.Width, bounds.Height);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // define blurred image
                    using (Bitmap bitmap = new Bitmap(p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8))
                    {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            // draw resized blurred image
                            Global.AdjustGraphicsParams(g);
                            Global.DrawImage(g, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8), Color.White, 1.0f, p_BackgroundImage.Width, p_BackgroundImage.Height);
                        }

                        // copy blurred image
                        using (Graphics g = Graphics.FromImage(p_BlurredImage))
                        {
                            Global.AdjustGraphicsParams(g);
                            g.DrawImage(bitmap, 0, 0, p_BlurredImage.Width, p_BlurredImage.Height);
                        }
                    }
                }

                // show control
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

                // display icon
                p_Icon.Visible = true;
                // The icon is 64 pixels square, placed near the top of the card.
                p_Icon.SetBounds(476, 190, 64, 64);

                // animate control
                if (animate)
                {
                    // show control
                    TimerShow.Start();
                }
                else
                {
                    // complete animation
                    Focused = true;
                    OnShown(EventArgs.Empty);
                }

                // await result
                string result = await GetResult();

                // reset control values
                p_TextIP.Text = string.Empty;
                p_TextPort.Text = "Any";

                // return result
                return result;
            }
            catch (Win32Exception ex)
            {
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, "Show", false);

                // return result
                return p_Result;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "Show");

                // return result
                return p_Result;
            }
        }

        /// <summary>
        /// Builds every font in pixel units, so the sizes are pixel heights regardless of screen
        /// DPI. gdiCharSet 0 is passed to every font.
        /// </summary>
        public void UpdateFonts()
        {
            try
            {
                // update controls
                GraphicsUnit pixel = GraphicsUnit.Pixel;
                byte gdiCharSet = 0;
                p_Icon.Font = new Font(Global.InterBold, 15f, FontStyle.Bold, pixel, gdiCharSet);
                p_LabelDescription.Font = new Font(Global.InterBold, 14f, FontStyle.Bold, pixel, gdiCharSet);
                p_TextIP.Font = new Font(Global.InterBold, 15f, FontStyle.Regular, pixel, gdiCharSet);
                p_TextPort.Font = new Font(Global.InterBold, 15f, FontStyle.Regular, pixel, gdiCharSet);
                p_ButtonOK.Font = new Font(Global.InterBold, 16f, FontStyle.Bold, pixel, gdiCharSet);
                p_ButtonCancel.Font = new Font(Global.InterBold, 16f, FontStyle.Bold, pixel, gdiCharSet);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "UpdateFonts");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Records the start time and logs the wait, then awaits the shared event and returns
        /// p_Result as the Result setter stored it.
        /// </summary>
        private async Task<string> GetResult()
        {
            p_StartTime = DateTime.UtcNow;
            // Names the thread only if it has none, because a thread's name can be set just once.
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "SolnoTia";
            }
            Global.LogEvent(GetType(), "Blocking " + Thread.CurrentThread.Name + " thread and awaiting user response...", false, false, false, "GetResult", false);
            await g_DialogComplete.WaitAsync();
            return p_Result;
        }

        /// <summary>
        /// Raises ResultChanged only when it has subscribers.
        /// </summary>
        protected virtual void OnResultChanged(EventArgs e)
        {
            if (ResultChanged != null)
            {
                ResultChanged(this, e);
            }
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion Private Methods
    }
}
