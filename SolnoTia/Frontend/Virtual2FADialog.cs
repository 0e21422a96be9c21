using System;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// A dialog drawn as a virtual panel over its parent. Show snapshots the parent, blurs it
    /// behind a rounded card, and awaits a static event shared by all instances. It returns
    /// p_Result as it stands when that event is signalled.
    /// </summary>
    public class Virtual2FADialog : VirtualPanel
    {
        /// <summary>
        /// A button to close the virtual two-factor authentication dialog.
        /// </summary>
        private VirtualButton p_ButtonClose;

        /// <summary>
        /// A label that describes the masked phone number.
        /// </summary>
        private VirtualLabel p_LabelNumber;

        /// <summary>
        /// A button that displays a single number of the two-factor authentication code and can be clicked to remove it.
        /// </summary>
        private VirtualButton p_Button1;

        /// <summary>
        /// A button that displays a single number of the two-factor authentication code and can be clicked to remove it.
        /// </summary>
        private VirtualButton p_Button2;

        /// <summary>
        /// A button that displays a single number of the two-factor authentication code and can be clicked to remove it.
        /// </summary>
        private VirtualButton p_Button3;

        /// <summary>
        /// A button that displays a single number of the two-factor authentication code and can be clicked to remove it.
        /// </summary>
        private VirtualButton p_Button4;

        /// <summary>
        /// A button that displays a single number of the two-factor authentication code and can be clicked to remove it.
        /// </summary>
        private VirtualButton p_Button5;

        /// <summary>
        /// A button that displays a single number of the two-factor authentication code and can be clicked to remove it.
        /// </summary>
        private VirtualButton p_Button6;

        /// <summary>
        /// A label that informs the user when the value of the two-factor authentication code is invalid.
        /// </summary>
        private VirtualLabel p_LabelInvalid;

        /// <summary>
        /// A label that describes how long the two-factor authentication code is still valid.
        /// </summary>
        private VirtualLabel p_LabelCode;

        /// <summary>
        /// A label that displays how long the two-factor authentication code is still valid.
        /// </summary>
        private VirtualLabel p_LabelValid;

        /// <summary>
        /// A label that describes the link to resend the two-factor authentication code.
        /// </summary>
        private VirtualLabel p_LabelReceive;

        /// <summary>
        /// A link to resend the two-factor authentication code.
        /// </summary>
        private VirtualHyperlink p_LinkResend;

        /// <summary>
        /// The background image of the dialog.
        /// </summary>
        private System.Drawing.Bitmap p_BackgroundImage;

        /// <summary>
        /// The blurred version of the background image.
        /// </summary>
        private System.Drawing.Bitmap p_BlurredImage;

        /// <summary>
        /// The result of the dialog.
        /// </summary>
        private string p_Result;

        /// <summary>
        /// The number of seconds that have passed since the two-factor authentication code sent to the user's phone number was generated.
        /// </summary>
        private int p_Seconds;

        /// <summary>
        /// Gets the time when the dialog started displaying.
        /// </summary>
        private DateTime p_StartTime;

        /// <summary>
        /// The timeout that the dialog will accept a valid two-factor authentication code.
        /// </summary>
        private int p_Timeout;

        /// <summary>
        /// A timer to ensure that the two-factor authentication code is valid.
        /// </summary>
        private System.Windows.Forms.Timer p_TimerTimeout;

        /// <summary>
        /// Gets the result of the dialog.
        /// </summary>
        /// <value>The result of the dialog.</value>
        public string Result
        {
            // In this class the value is either empty, after close, escape or timeout, or the six
            // typed digits joined in box order.
            get
            {
                // Get result
                return p_Result;
            }
            // Any assignment stops the countdown, whether it completes the code or cancels the
            // dialog. When the stored result is empty, even another empty assignment goes through,
            // so every close, escape or timeout raises ResultChanged again. A non-empty value
            // equal to the current one is ignored and raises nothing.
            internal set
            {
                // Check value
                if (string.IsNullOrEmpty(p_Result) || !p_Result.Equals(value))
                {
                    // Set result
                    p_Result = value;

                    // Stop timer
                    p_TimerTimeout.Stop();

                    // Release the awaiting GetResult, then raise ResultChanged
                    g_DialogComplete.Set();

                    // Invoke event
                    OnResultChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the dialog timeout that the dialog will accept a valid two-factor authentication code.
        /// </summary>
        /// <value>The dialog timeout that the dialog will accept a valid two-factor authentication code.</value>
        public int Timeout
        {
            // In seconds, and 0 until the first Show.
            get
            {
                // Get timeout
                return p_Timeout;
            }
        }

        /// <summary>
        /// Occurs when the value of dialog result changes.
        /// </summary>
        public event EventHandler ResultChanged;

        /// <summary>
        /// Occurs when the user asks for the code to be sent again.
        /// </summary>
        public event EventHandler Resend;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolnoTia.Frontend.Virtual2FADialog"/> class.
        /// </summary>
        public Virtual2FADialog()
        {
            // Try
            try
            {
                // Set properties
                this.Amount = 0.25F;

                // Initialize button close
                this.p_ButtonClose = new VirtualButton();
                this.p_ButtonClose.BackColor = Backend.Global.ControlColorLight;
                this.p_ButtonClose.ForeColor = System.Drawing.Color.Black;
                this.p_ButtonClose.Image = Properties.Resources.Close;
                this.p_ButtonClose.MouseClick += new System.Windows.Forms.MouseEventHandler(p_ButtonClose_MouseClick);
                // A 32-pixel square placed 20 pixels below the card's top edge, which GetBounds
                // puts at y = 150.
                this.p_ButtonClose.SetBounds(670, 170, 32, 32);
                this.VirtualControls.Add(this.p_ButtonClose);

                // Initialize label number
                this.p_LabelNumber = new VirtualLabel();
                this.p_LabelNumber.Alignment = System.Drawing.StringAlignment.Center;
                this.p_LabelNumber.ForeColor = Backend.Global.LabelColor;
                this.p_LabelNumber.SetBounds(340, 240, 350, 32);
                this.p_LabelNumber.Text = @"Enter the 6-digit code sent to +00******000";
                this.VirtualControls.Add(this.p_LabelNumber);

                // Initialize button 1
                this.p_Button1 = new VirtualButton();
                this.p_Button1.BackColor = Backend.Global.ControlColor;
                this.p_Button1.DrawBackground = true;
                this.p_Button1.ForeColor = System.Drawing.Color.Black;
                // The boxes are 60 pixels wide and start 70 pixels apart, leaving a 10-pixel gap.
                // They run from x = 305 to 715, centered on x = 510.
                this.p_Button1.SetBounds(305, 290, 60, 70);
                this.VirtualControls.Add(this.p_Button1);

                // Initialize button 2
                this.p_Button2 = new VirtualButton();
                this.p_Button2.BackColor = Backend.Global.ControlColor;
                this.p_Button2.DrawBackground = true;
                this.p_Button2.ForeColor = System.Drawing.Color.Black;
                this.p_Button2.SetBounds(375, 290, 60, 70);
                this.VirtualControls.Add(this.p_Button2);

                // Initialize button 3
                this.p_Button3 = new VirtualButton();
                this.p_Button3.BackColor = Backend.Global.ControlColor;
                this.p_Button3.DrawBackground = true;
                this.p_Button3.ForeColor = System.Drawing.Color.Black;
                this.p_Button3.SetBounds(445, 290, 60, 70);
                this.VirtualControls.Add(this.p_Button3);

                // Initialize button 4
                this.p_Button4 = new VirtualButton();
                this.p_Button4.BackColor = Backend.Global.ControlColor;
                this.p_Button4.DrawBackground = true;
                this.p_Button4.ForeColor = System.Drawing.Color.Black;
                this.p_Button4.SetBounds(515, 290, 60, 70);
                this.VirtualControls.Add(this.p_Button4);

                // Initialize button 5
                this.p_Button5 = new VirtualButton();
                this.p_Button5.BackColor = Backend.Global.ControlColor;
                this.p_Button5.DrawBackground = true;
                this.p_Button5.ForeColor = System.Drawing.Color.Black;
                this.p_Button5.SetBounds(585, 290, 60, 70);
                this.VirtualControls.Add(this.p_Button5);

                // Initialize button 6
                this.p_Button6 = new VirtualButton();
                this.p_Button6.BackColor = Backend.Global.ControlColor;
                this.p_Button6.DrawBackground = true;
                this.p_Button6.ForeColor = System.Drawing.Color.Black;
                this.p_Button6.SetBounds(655, 290, 60, 70);
                this.VirtualControls.Add(this.p_Button6);

                // Initialize label invalid
                this.p_LabelInvalid = new VirtualLabel();
                this.p_LabelInvalid.Alignment = System.Drawing.StringAlignment.Center;
                // The same red that ValidateKey uses for the box borders on an unrecognized key.
                this.p_LabelInvalid.ForeColor = Backend.Global.LogoColor_Red;
                this.p_LabelInvalid.SetBounds(340, 380, 350, 32);
                this.p_LabelInvalid.Text = @"Enter a valid code";
                // Shown only when ValidateKey receives an empty key, and hidden again by the next
                // digit, backspace or Show.
                this.p_LabelInvalid.Visible = false;
                this.VirtualControls.Add(this.p_LabelInvalid);

                // Initialize label code
                this.p_LabelCode = new VirtualLabel();
                // Right-aligned and ending at x = 600, so the sentence reads into the countdown
                // label, which starts 10 pixels later at x = 610 and is left-aligned.
                this.p_LabelCode.Alignment = System.Drawing.StringAlignment.Far;
                this.p_LabelCode.ForeColor = Backend.Global.LabelColor;
                this.p_LabelCode.SetBounds(340, 420, 260, 32);
                this.p_LabelCode.Text = @"Authentication code is still valid for";
                this.VirtualControls.Add(this.p_LabelCode);

                // Initialize label valid
                this.p_LabelValid = new VirtualLabel();
                this.p_LabelValid.Alignment = System.Drawing.StringAlignment.Near;
                this.p_LabelValid.ForeColor = System.Drawing.Color.Black;
                this.p_LabelValid.SetBounds(610, 420, 90, 32);
                // Starting text that matches the 120-second timeout set in Show. Show writes the
                // same text again, so both must change along with p_Timeout.
                this.p_LabelValid.Text = @"02:00";
                this.VirtualControls.Add(this.p_LabelValid);

                // Initialize label receive
                this.p_LabelReceive = new VirtualLabel();
                // Right-aligned and ending at x = 520, where the Resend link begins, so the two
                // read as one line.
                this.p_LabelReceive.Alignment = System.Drawing.StringAlignment.Far;
                this.p_LabelReceive.ForeColor = Backend.Global.LabelColor;
                this.p_LabelReceive.SetBounds(340, 490, 180, 32);
                this.p_LabelReceive.Text = @"Didn't receive?";
                this.VirtualControls.Add(this.p_LabelReceive);

                // Initialize link resend
                this.p_LinkResend = new VirtualHyperlink();
                this.p_LinkResend.BackColor = Backend.Global.InfoColor;
                this.p_LinkResend.ForeColor = Backend.Global.InfoTextColor;
                this.p_LinkResend.MouseClick += new System.Windows.Forms.MouseEventHandler(this.p_LinkResend_MouseClick);
                this.p_LinkResend.Text = @"Resend";
                this.p_LinkResend.SetBounds(520, 490, 76, 32);
                this.VirtualControls.Add(this.p_LinkResend);

                // Initialize local objects
                this.p_BackgroundImage = null;
                this.p_BlurredImage = null;
                this.p_Result = string.Empty;
                this.p_Seconds = 0;
                // GetResult resets this on every showing, so this value only stands until the
                // first Show.
                this.p_StartTime = DateTime.UtcNow;
                // Timeout reads 0 until Show sets it.
                this.p_Timeout = 0;
                this.p_TimerTimeout = new System.Windows.Forms.Timer();
                // Each tick counts as one second in p_Seconds, so the countdown measures ticks
                // rather than clock time, and a busy UI thread lengthens it. A Windows Forms Timer
                // raises Tick on the UI thread, which lets the handler update labels directly.
                this.p_TimerTimeout.Interval = 1000;
                this.p_TimerTimeout.Tick += new System.EventHandler(this.p_TimerTimeout_Tick);
            }
            // Catch exceptions
            catch
            {
                
            }
        }

        /// <summary>
        /// Releases all unmanaged and managed resources used by the <see cref="T:System.Windows.Forms.Panel"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Call base method
            base.Dispose(disposing);
        }

        /// <summary>
        /// Performs the control-specific tasks associated with drawing the virtual control.
        /// </summary>
        /// <param name="g">The specified graphics context.</param>
        /// <param name="offset">The offset of the specified graphics context.</param>
        public override void Draw(System.Drawing.Graphics g, System.Drawing.Point offset)
        {
            // Try
            try
            {
                // Check properties
                if (!this.Visible || this.Alpha.Equals(0.0F) || this.Bounds.IsEmpty)
                {
                    // Break
                    return;
                }

                // Initialize variables
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);

                // Adjust graphics parameters
                Backend.Global.AdjustGraphicsParams(g);

                // Check property
                if (!(this.p_BackgroundImage is null))
                {
                    // Draw background
                    Backend.Global.DrawImage(g, this.p_BackgroundImage, new System.Drawing.Rectangle(0, 0, this.p_BackgroundImage.Width, this.p_BackgroundImage.Height), System.Drawing.Color.White, this.Alpha, this.p_BackgroundImage.Width, this.p_BackgroundImage.Height);
                }

                // Call overloaded method
                this.Draw(g, new System.Drawing.Point(-this.Bounds.X + offset.X, -this.Bounds.Y + offset.Y), (this.Alpha < 1.0F));
            }
            // Catch exceptions
            catch (Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Performs the control-specific tasks associated with drawing the virtual control.
        /// </summary>
        /// <param name="g">The specified graphics context.</param>
        /// <param name="offset">The offset of the specified graphics context.</param>
        /// <param name="buffered">A value indicating whether the control must be buffered.</param>
        public override void Draw(System.Drawing.Graphics g, System.Drawing.Point offset, bool buffered)
        {
            // Try
            try
            {
                // Initialize variables
                VirtualDrawEventArgs e = new VirtualDrawEventArgs(g, offset, buffered);
                // The card is 450x395, centered horizontally and 150 pixels down. With a Width of
                // 1000 its left edge is offset.X + 500 - 225 = offset.X + 275.
                System.Drawing.Rectangle bounds = this.GetBounds(offset);
                // Buffer-space rectangle starting 5 pixels outside the origin. The gradient fill
                // and the child controls are placed relative to it, so the fill reaches past the
                // edge of the copied area.
                System.Drawing.Rectangle outBounds = new System.Drawing.Rectangle(-5, -5, bounds.Width + 5, bounds.Height + 5);
                // The card shrunk by 5 pixels on each side, 440x385 for the 450x395 card. Only
                // this inner area is copied back, so the rounded corners of the fills drawn
                // directly on g stay visible around it.
                System.Drawing.Rectangle inBounds = new System.Drawing.Rectangle(bounds.X + 5, bounds.Y + 5, bounds.Width - 10, bounds.Height - 10);
                // Shared by the blurred fill and the gradient fill so that both layers keep the
                // same outline.
                System.Single radius = 28.0F;

                // Draw background
                using (System.Drawing.SolidBrush fill = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(Convert.ToInt32(200.0F * this.Alpha), System.Drawing.Color.Gray)))
                {
                    // Draw rectangle
                    g.FillRectangle(fill, 0, 0, this.Width, this.Height);
                }

                // Draw shadow
                Backend.Global.DrawShadow(g, new System.Drawing.RectangleF(bounds.X + 6.0F, bounds.Y + 20.0F, bounds.Width - 12.0F, bounds.Height - 3.0F), System.Drawing.Color.Black, 20.0F);

                // Check property
                if (!(this.p_BlurredImage is null))
                {
                    // Initialize texture brush
                    using (System.Drawing.TextureBrush brush = new System.Drawing.TextureBrush(this.p_BlurredImage))
                    {
                        // Draw blurred rounded rectangle
                        Backend.Global.FillRoundedRectangle(g, bounds, brush, radius);
                    }
                }

                // Initialize gradient brush
                using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, System.Drawing.Color.FromArgb(240, System.Drawing.Color.White), System.Drawing.Color.FromArgb(240, this.BackColor), System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                {
                    // Draw white rectangle
                    Backend.Global.FillRoundedRectangle(g, bounds, brush, radius);
                }

                // Allocate buffer
                using (var bgs = System.Drawing.BufferedGraphicsManager.Current.Allocate(g, new System.Drawing.Rectangle(0, 0, inBounds.Width, inBounds.Height)))
                {
                    // Create bitmap
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(inBounds.Width, inBounds.Height, bgs.Graphics))
                    {
                        // Initialize graphics
                        using (System.Drawing.Graphics c = System.Drawing.Graphics.FromImage(bmp))
                        {
                            // Initialize draw event arguments
                            e = new VirtualDrawEventArgs(bgs.Graphics, offset, buffered);

                            // Adjust graphics parameters
                            Backend.Global.AdjustGraphicsParams(bgs.Graphics);

                            // Check property
                            if (!(this.p_BlurredImage is null))
                            {
                                // Draw blurred image
                                Backend.Global.DrawImage(bgs.Graphics, this.p_BlurredImage, new System.Drawing.Rectangle(outBounds.X - bounds.X + offset.X, outBounds.Y - bounds.Y + offset.Y, this.p_BlurredImage.Width, this.p_BlurredImage.Height), System.Drawing.Color.White, this.Alpha, this.p_BlurredImage.Width, this.p_BlurredImage.Height);
                            }

                            // Initialize gradient brush
                            using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(outBounds, System.Drawing.Color.FromArgb(240, System.Drawing.Color.White), System.Drawing.Color.FromArgb(240, this.BackColor), System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                            {
                                // Draw white rectangle
                                bgs.Graphics.FillRectangle(brush, outBounds);
                            }

                            // Call event
                            this.OnBeforeDraw(e);

                            // Draw title
                            Backend.Global.DrawString(bgs.Graphics, "Enter code", this.Font, this.ForeColor, new System.Drawing.Rectangle(outBounds.X + 20, outBounds.Y + 40, outBounds.Width - 41, 50), System.Drawing.StringAlignment.Center, System.Drawing.StringAlignment.Center, true, true, false, null);

                            // Iterate controls
                            foreach (VirtualControl control in this.VirtualControls)
                            {
                                // Draw virtual controls
                                control.Draw(bgs.Graphics, new System.Drawing.Point(outBounds.X - bounds.X + offset.X, outBounds.Y - bounds.Y + offset.Y));
                            }

                            // Call event
                            this.OnAfterDraw(e);

                            // Draw buffer
                            bgs.Render(c);

                            // Draw dialog
                            Backend.Global.DrawImage(g, bmp, inBounds, System.Drawing.Color.White, this.Alpha, inBounds.Width, inBounds.Height);
                        }
                    }
                }
            }
            // Catch Win32 exceptions
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), "Win32 exception: " + ex.Message, false, false, false, "Draw", false);
            }
            // Catch exceptions
            catch (Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// OnKeyPress event.
        /// </summary>
        /// <param name="e">EventArgs object.</param>
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            // Try
            try
            {
                // Initialize variables
                System.Boolean handled = false;

                // Check value
                switch ((System.Windows.Forms.Keys)e.KeyChar)
                {
                    // D1 key
                    case System.Windows.Forms.Keys.D1:

                        // Validate key
                        this.ValidateKey("1");

                        // Exit switch
                        break;

                    // D2 key
                    case System.Windows.Forms.Keys.D2:

                        // Validate key
                        this.ValidateKey("2");

                        // Exit switch
                        break;

                    // D3 key
                    case System.Windows.Forms.Keys.D3:

                        // Validate key
                        this.ValidateKey("3");

                        // Exit switch
                        break;

                    // D4 key
                    case System.Windows.Forms.Keys.D4:

                        // Validate key
                        this.ValidateKey("4");

                        // Exit switch
                        break;

                    // D5 key
                    case System.Windows.Forms.Keys.D5:

                        // Validate key
                        this.ValidateKey("5");

                        // Exit switch
                        break;

                    // D6 key
                    case System.Windows.Forms.Keys.D6:

                        // Validate key
                        this.ValidateKey("6");

                        // Exit switch
                        break;

                    // D7 key
                    case System.Windows.Forms.Keys.D7:

                        // Validate key
                        this.ValidateKey("7");

                        // Exit switch
                        break;

                    // D8 key
                    case System.Windows.Forms.Keys.D8:

                        // Validate key
                        this.ValidateKey("8");

                        // Exit switch
                        break;

                    // D9 key
                    case System.Windows.Forms.Keys.D9:

                        // Validate key
                        this.ValidateKey("9");

                        // Exit switch
                        break;

                    // D0 key
                    case System.Windows.Forms.Keys.D0:

                        // Validate key
                        this.ValidateKey("0");

                        // Exit switch
                        break;

                    // Backspace key
                    case System.Windows.Forms.Keys.Back:

                        // Validate key
                        this.ValidateKey("<");

                        // Exit switch
                        break;

                    // Escape key
                    case System.Windows.Forms.Keys.Escape:

                        // Set result
                        this.Result = string.Empty;

                        // Hide
                        this.Hide();

                        // Exit method
                        return;

                    // Default case
                    default:

                        // Validate key
                        this.ValidateKey(string.Empty);

                        // Exit switch
                        break;
                }

                // Check handled
                if (!handled)
                {
                    // Raise event
                    base.OnKeyPress(e);
                }
            }
            // Catch exceptions
            catch
            {
                
            }
        }

        /// <summary>
        /// OnMouseClick event.
        /// </summary>
        /// <param name="e">EventArgs object.</param>
        protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
        {
            // Check bounds
            if (!this.GetBounds(default(System.Drawing.Point)).Contains(e.Location))
            {
                // Play sound
                System.Media.SystemSounds.Beep.Play();
            }

            // Raise event
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Handles the Click event of the p_ButtonClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void p_ButtonClose_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clear result
            this.Result = string.Empty;

            // Hide 2FA dialog
            this.Hide();
        }

        /// <summary>
        /// Handles the MouseClick event of the p_LinkResend control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void p_LinkResend_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Raise event
            this.Resend?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the Tick event of the p_TimerTimeout control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e"><see cref="System.EventArgs"/> instance containing the event data.</param>
        private void p_TimerTimeout_Tick(object sender, EventArgs e)
        {
            // Try
            try
            {
                // Increment seconds
                this.p_Seconds++;

                // Check value
                if (this.p_Seconds >= this.p_Timeout)
                {
                    // Clear result
                    this.Result = string.Empty;

                    // Hide 2FA dialog
                    this.Hide();
                }
                else
                {
                    // Initialize variables
                    System.TimeSpan timeout = new System.TimeSpan(0, 0, this.p_Timeout - this.p_Seconds);

                    // Update label
                    this.p_LabelValid.Text = RensaRix.Shared.Universal.ConvertTime(timeout, false, true, "");
                }

                // Repaint
                this.Invalidate();
            }
            // Catch exceptions
            catch (Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_TimerTimeout_Tick");
            }
        }

        /// <summary>
        /// Gets the bounds of the dialog.
        /// </summary>
        /// <param name="offset">The offset of the specified graphics context.</param>
        public System.Drawing.Rectangle GetBounds(System.Drawing.Point offset)
        {
            // Return bounds
            return new System.Drawing.Rectangle(offset.X + (this.Width / 2 - 225), offset.Y + 150, 450, 395);
        }

        /// <summary>
        /// Hides the dialog.
        /// </summary>
        public void Hide()
        {
            // Try
            try
            {
                // Set properties
                this.Alpha = 0.25F;
                // Hidden before the parents are invalidated, so the repaint they request no longer
                // includes the dialog. Alpha goes back to the same 0.25 that Show starts from.
                this.Visible = false;

                // Check parent exists
                if (!(this.Parent is null))
                {
                    // Initialize variables
                    VirtualUserControl parent = this.Parent as VirtualUserControl;
                    // These casts mirror Show and each matching branch runs. AutoScroll is
                    // restored only on parents that are still visible, and for a VirtualPanel only
                    // when its Alpha is above zero.
                    VirtualPanel panel = this.Parent as VirtualPanel;
                    UI form = this.Parent as UI;

                    // Check parent
                    if (!(parent is null))
                    {
                        // Check property
                        if (parent.Visible)
                        {
                            // Set properties
                            parent.AutoScroll = true;

                            // Update
                            parent.Invalidate();
                        }
                    }

                    // Check parent
                    if (!(panel is null))
                    {
                        // Check property
                        if (panel.Visible && panel.Alpha > 0.0F)
                        {
                            // Set properties
                            panel.AutoScroll = true;

                            // Update
                            panel.Invalidate();
                        }
                    }

                    // Check parent
                    if (!(form is null))
                    {
                        // Check visibility
                        if (form.Visible)
                        {
                            // Set properties
                            form.AutoScroll = true;

                            // Update
                            form.Invalidate(false, true);
                        }
                    }
                }

                // Check images
                if (!(this.p_BlurredImage is null))
                {
                    // Dispose of image
                    this.p_BlurredImage.Dispose();
                    // Set to null after disposal so that Draw's null checks skip the bitmaps
                    // instead of painting a disposed image. Show always builds new ones.
                    this.p_BlurredImage = null;
                }

                // Check images
                if (!(this.p_BackgroundImage is null))
                {
                    // Dispose of image
                    this.p_BackgroundImage.Dispose();
                    this.p_BackgroundImage = null;
                }

                // Invoke event
                this.OnHidden(EventArgs.Empty);
            }
            // Catch exceptions
            catch (Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "Hide");
            }
        }

        /// <summary>
        /// An event that signals the completion of the dialog so that only one dialog at a time awaits a result.
        /// </summary>
        private static readonly RensaRix.Shared.AsyncAutoResetEvent g_DialogComplete = new RensaRix.Shared.AsyncAutoResetEvent();

        /// <summary>
        /// Shows the dialog asynchronously.
        /// </summary>
        public async System.Threading.Tasks.Task<string> Show()
        {
            // Try
            try
            {
                // Initialize variables
                System.Drawing.Point offset = new System.Drawing.Point();
                // Used for the snapshot size only when no recognized visible parent supplies its
                // own bounds.
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);

                // Set properties
                this.p_Button1.BorderColor = Backend.Global.InfoTextColor;
                // Box 1 starts highlighted as the next position to fill. ValidateKey moves this
                // marker as digits are typed or removed.
                this.p_Button2.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button3.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button4.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button5.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button6.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button1.Text = string.Empty;
                this.p_Button2.Text = string.Empty;
                this.p_Button3.Text = string.Empty;
                this.p_Button4.Text = string.Empty;
                this.p_Button5.Text = string.Empty;
                this.p_Button6.Text = string.Empty;
                this.p_LabelInvalid.Visible = false;
                this.p_LabelValid.Text = "02:00";
                // Written to the field rather than through Result so that resetting for a new
                // showing neither raises ResultChanged nor touches the timer.
                this.p_Result = string.Empty;
                this.p_Seconds = 0;
                // In seconds. It must match the "02:00" set just above, which is the starting text
                // of the countdown label.
                this.p_Timeout = 120;

                // Check parent exists
                if (!(this.Parent is null))
                {
                    // Initialize variables
                    VirtualUserControl parent = this.Parent as VirtualUserControl;
                    // Parent can match more than one of these casts, and every matching branch
                    // runs. The later branch's bounds win: UI over VirtualPanel over
                    // VirtualUserControl.
                    VirtualPanel panel = this.Parent as VirtualPanel;
                    UI form = this.Parent as UI;

                    // Check parent
                    if (!(parent is null))
                    {
                        // Check property
                        if (parent.Visible)
                        {
                            // Set properties
                            bounds = parent.Bounds;
                            // Scrolling goes back to the origin and AutoScroll is turned off
                            // before the snapshot, so the captured background starts at the
                            // top-left corner and stays put under the dialog. Hide turns
                            // AutoScroll back on unconditionally.
                            parent.HorizontalScroll.Value = 0;
                            parent.VerticalScroll.Value = 0;
                            parent.AutoScroll = false;

                            // Update
                            parent.Invalidate();
                        }
                    }

                    // Check parent
                    if (!(panel is null))
                    {
                        // Check property
                        if (panel.Visible && panel.Alpha > 0.0F)
                        {
                            // Set properties
                            bounds = panel.Bounds;
                            panel.HorizontalScroll.Value = 0;
                            panel.VerticalScroll.Value = 0;
                            panel.AutoScroll = false;

                            // Update
                            panel.Invalidate();
                        }
                    }

                    // Check parent
                    if (!(form is null))
                    {
                        // Check visibility
                        if (form.Visible)
                        {
                            // Set properties
                            bounds = form.Bounds;
                            form.HorizontalScroll.Value = 0;
                            form.VerticalScroll.Value = 0;
                            form.AutoScroll = false;
                            form.UpdateBounds(true);

                            // Update
                            form.Invalidate(false, true);
                        }
                    }

                    // Initialize images
                    this.p_BackgroundImage = new System.Drawing.Bitmap(bounds.Width, bounds.Height);
                    // Both bitmaps take the size of the last parent type matched above. The blur
                    // comes from shrinking the snapshot to an eighth and stretching it back, for
                    // example 1024x768 down to 128x96 and back to 1024x768. A parent under 8
                    // pixels in either dimension makes the reduced bitmap 0 pixels, which Bitmap
                    // rejects with ArgumentException; Show then logs, returns the current result
                    // and never sets Visible.
                    this.p_BlurredImage = new System.Drawing.Bitmap(bounds.Width, bounds.Height);

                    // Create graphics
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(this.p_BackgroundImage))
                    {
                        // Adjust graphics parameters
                        Backend.Global.AdjustGraphicsParams(g);

                        // Check parent
                        if (!(parent is null))
                        {
                            // Check visibility
                            if (parent.Visible)
                            {
                                // Draw background
                                parent.Draw(g, offset);
                            }
                        }

                        // Check parent
                        if (!(panel is null))
                        {
                            // Check property
                            if (panel.Visible && panel.Alpha > 0.0F)
                            {
                                // Draw background
                                panel.Draw(g, offset);
                            }
                        }

                        // Iterate form controls
                        foreach (var control in this.Parent.Controls)
                        {
                            // Switch object type
                            switch (control)
                            {
                                // ID card
                                case VirtualIDCard c:

                                    // Draw control
                                    c.Draw(g, offset, true);

                                    // Break
                                    break;

                                // Category panel
                                case VirtualCategoryPanel c:

                                    // Get bounds and check control type
                                    bounds = new System.Drawing.Rectangle(0, 0, c.Bounds.Width, c.Bounds.Height);

                                    // Initialize variables
                                    System.Drawing.Rectangle cBounds = new System.Drawing.Rectangle(c.Bounds.X + offset.X, c.Bounds.Y + offset.Y, bounds.Width, bounds.Height);

                                    // Allocate buffer
                                    using (var bgs = System.Drawing.BufferedGraphicsManager.Current.Allocate(g, bounds))
                                    {
                                        // Create bitmap
                                        using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bounds.Width, bounds.Height, bgs.Graphics))
                                        {
                                            // Initialize graphics
                                            using (System.Drawing.Graphics c_g = System.Drawing.Graphics.FromImage(bmp))
                                            {
                                                // Adjust graphics parameters
                                                Backend.Global.AdjustGraphicsParams(bgs.Graphics);

                                                // Draw entire panel in dialog control
                                                c.Draw(bgs.Graphics, new System.Drawing.Point(offset.X, offset.Y), (this.Alpha < 1.0F));

                                                // Draw buffer
                                                bgs.Render(c_g);

                                                // Draw category panel on reference bitmap
                                                Backend.Global.DrawImage(g, bmp, cBounds, System.Drawing.Color.White, 1F, bounds.Width, bounds.Height);
                                            }
                                        }
                                    }

                                    // Break
                                    break;
                            }
                        }
                    }

                    // Create blurred image
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(this.p_BackgroundImage.Width / 8, this.p_BackgroundImage.Height / 8))
                    {
                        // Initialize graphics
                        using (System.Drawing.Graphics c = System.Drawing.Graphics.FromImage(bmp))
                        {
                            // Adjust graphics parameters
                            Backend.Global.AdjustGraphicsParams(c);

                            // Draw background image
                            Backend.Global.DrawImage(c, this.p_BackgroundImage, new System.Drawing.Rectangle(0, 0, this.p_BackgroundImage.Width / 8, this.p_BackgroundImage.Height / 8), System.Drawing.Color.White, 1F, this.p_BackgroundImage.Width, this.p_BackgroundImage.Height);
                        }

                        // Create graphics
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(this.p_BlurredImage))
                        {
                            // Adjust graphics parameters
                            Backend.Global.AdjustGraphicsParams(g);

                            // Resize and draw the image
                            g.DrawImage(bmp, 0, 0, this.p_BlurredImage.Width, this.p_BlurredImage.Height);
                        }
                    }
                }

                // Set properties
                this.Alpha = 0.25F;
                this.Visible = true;

                // Bring dialog to front
                this.BringToFront();

                // Start timer
                this.TimerShow.Start();
                // p_Timeout is set to 120 above, so this holds on every showing. With a timeout of
                // 0 the first tick would give p_Seconds 1 >= 0 and close the dialog after one
                // second, which is why the timer is left stopped then.
                if (this.p_Timeout > 0)
                {
                    // Started after the dialog is visible. The label keeps "02:00" until the first
                    // tick one second later shows 119 seconds remaining, and the 120th tick closes
                    // the dialog.
                    this.p_TimerTimeout.Start();
                }

                // Return task
                return await this.GetResult();
            }
            // Catch Win32 exceptions
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), "Win32 exception: " + ex.Message, false, false, false, "Show", false);

                // Return current result
                return this.p_Result;
            }
            // Catch exceptions
            catch (Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "Show");

                // Return current result
                return this.p_Result;
            }
        }

        /// <summary>
        /// Updates the fonts of the dialog controls.
        /// </summary>
        public void UpdateFonts()
        {
            // Try
            try
            {
                // Initialize variables
                System.Drawing.GraphicsUnit unit = System.Drawing.GraphicsUnit.Pixel;
                System.Byte charSet = 0;

                // Update fonts
                this.p_LabelNumber.Font = new System.Drawing.Font(Backend.Global.InterBold, 14.0F, System.Drawing.FontStyle.Regular, unit, charSet);
                // With GraphicsUnit.Pixel the size is in device pixels. A 30-pixel bold digit fits
                // inside the 70-pixel-tall boxes, while the labels use 14 pixels.
                this.p_Button1.Font = new System.Drawing.Font(Backend.Global.InterBold, 30.0F, System.Drawing.FontStyle.Bold, unit, charSet);
                this.p_Button2.Font = new System.Drawing.Font(Backend.Global.InterBold, 30.0F, System.Drawing.FontStyle.Bold, unit, charSet);
                this.p_Button3.Font = new System.Drawing.Font(Backend.Global.InterBold, 30.0F, System.Drawing.FontStyle.Bold, unit, charSet);
                this.p_Button4.Font = new System.Drawing.Font(Backend.Global.InterBold, 30.0F, System.Drawing.FontStyle.Bold, unit, charSet);
                this.p_Button5.Font = new System.Drawing.Font(Backend.Global.InterBold, 30.0F, System.Drawing.FontStyle.Bold, unit, charSet);
                this.p_Button6.Font = new System.Drawing.Font(Backend.Global.InterBold, 30.0F, System.Drawing.FontStyle.Bold, unit, charSet);
                this.p_LabelInvalid.Font = new System.Drawing.Font(Backend.Global.InterBold, 14.0F, System.Drawing.FontStyle.Regular, unit, charSet);
                this.p_LabelCode.Font = new System.Drawing.Font(Backend.Global.InterBold, 14.0F, System.Drawing.FontStyle.Regular, unit, charSet);
                this.p_LabelValid.Font = new System.Drawing.Font(Backend.Global.InterBold, 14.0F, System.Drawing.FontStyle.Regular, unit, charSet);
                this.p_LabelReceive.Font = new System.Drawing.Font(Backend.Global.InterBold, 14.0F, System.Drawing.FontStyle.Regular, unit, charSet);
                this.p_LinkResend.Font = new System.Drawing.Font(Backend.Global.InterBold, 14.0F, System.Drawing.FontStyle.Regular, unit, charSet);
            }
            // Catch exceptions
            catch (Exception ex)
            {
                // Log event
                Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "UpdateFonts");
            }
        }

        /// <summary>
        /// Gets the result of the dialog.
        /// </summary>
        private async System.Threading.Tasks.Task<string> GetResult()
        {
            // Initialize variables
            this.p_StartTime = DateTime.UtcNow;

            // Check property
            if (System.Threading.Thread.CurrentThread.Name is null)
            {
                // A thread's Name can be set only once and a second assignment throws
                // InvalidOperationException, so a name that is already set is kept.
                System.Threading.Thread.CurrentThread.Name = "SolnoTia";
            }

            // Log event
            Backend.Global.LogEvent(this.GetType(), "Blocking " + System.Threading.Thread.CurrentThread.Name + " thread and awaiting user response...", false, false, false, "GetResult", false);

            // Enter a critical section to ensure that only one instance of the dialog at a time can display a dialog
            await g_DialogComplete.WaitAsync();

            // Return result
            return this.p_Result;
        }

        /// <summary>
        /// Validates key from 2FA dialog.
        /// </summary>
        /// <param name="key">The key to validate.</param>
        private void ValidateKey(string key)
        {
            // Check value
            if (string.IsNullOrEmpty(key))
            {
                // Set properties
                this.p_Button1.BorderColor = Backend.Global.LogoColor_Red;
                // All six borders turn red, so no box shows the next-position highlight until a
                // digit or backspace resets them.
                this.p_Button2.BorderColor = Backend.Global.LogoColor_Red;
                this.p_Button3.BorderColor = Backend.Global.LogoColor_Red;
                this.p_Button4.BorderColor = Backend.Global.LogoColor_Red;
                this.p_Button5.BorderColor = Backend.Global.LogoColor_Red;
                this.p_Button6.BorderColor = Backend.Global.LogoColor_Red;
                // One stray key discards every digit typed so far, and the next digit starts again
                // at box 1.
                this.p_Button1.Text = string.Empty;
                this.p_Button2.Text = string.Empty;
                this.p_Button3.Text = string.Empty;
                this.p_Button4.Text = string.Empty;
                this.p_Button5.Text = string.Empty;
                this.p_Button6.Text = string.Empty;
                // Stays visible until the next digit or backspace hides it, or until Show resets
                // it.
                this.p_LabelInvalid.Visible = true;

                // Play alert
                System.Media.SystemSounds.Beep.Play();
            }
            // Check value
            else if (key.Equals("<"))
            {
                // Set properties
                this.p_Button1.BorderColor = System.Drawing.Color.Transparent;
                // Every border is cleared first so that exactly one box ends up highlighted: the
                // one just emptied. With box 1 already empty, backspace only beeps and highlights
                // box 1 again. With all six boxes filled, no branch below runs and no box stays
                // highlighted.
                this.p_Button2.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button3.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button4.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button5.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button6.BorderColor = System.Drawing.Color.Transparent;

                // Check properties
                if (string.IsNullOrEmpty(this.p_Button1.Text))
                {
                    // Set properties
                    this.p_Button1.BorderColor = Backend.Global.InfoTextColor;

                    // Play alert
                    System.Media.SystemSounds.Beep.Play();
                }
                else if (string.IsNullOrEmpty(this.p_Button2.Text))
                {
                    // Set properties
                    this.p_Button1.Text = string.Empty;
                    // The first empty box decides the target. When box 2 is empty, box 1 holds the
                    // only digit, so it is cleared and becomes the next box to fill.
                    this.p_Button1.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button3.Text))
                {
                    // Set properties
                    this.p_Button2.Text = string.Empty;
                    this.p_Button2.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button4.Text))
                {
                    // Set properties
                    this.p_Button3.Text = string.Empty;
                    this.p_Button3.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button5.Text))
                {
                    // Set properties
                    this.p_Button4.Text = string.Empty;
                    this.p_Button4.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button6.Text))
                {
                    // Set properties
                    this.p_Button5.Text = string.Empty;
                    // Box 6 empty means five digits are entered. The fifth is removed and box 5 is
                    // marked as next.
                    this.p_Button5.BorderColor = Backend.Global.InfoTextColor;
                }

                // Set properties
                this.p_LabelInvalid.Visible = false;
            }
            else
            {
                // Set properties
                this.p_Button1.BorderColor = System.Drawing.Color.Transparent;
                // Digits always go into the leftmost empty box, and only this method writes box
                // text after Show clears it. The boxes therefore fill strictly from 1 to 6, and
                // the highlight marks the box after the one just filled.
                this.p_Button2.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button3.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button4.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button5.BorderColor = System.Drawing.Color.Transparent;
                this.p_Button6.BorderColor = System.Drawing.Color.Transparent;

                // Check properties
                if (string.IsNullOrEmpty(this.p_Button1.Text))
                {
                    // Set properties
                    this.p_Button1.Text = key;
                    // The first digit goes into box 1, and box 2 becomes the next target.
                    this.p_Button2.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button2.Text))
                {
                    // Set properties
                    this.p_Button2.Text = key;
                    this.p_Button3.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button3.Text))
                {
                    // Set properties
                    this.p_Button3.Text = key;
                    this.p_Button4.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button4.Text))
                {
                    // Set properties
                    this.p_Button4.Text = key;
                    this.p_Button5.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button5.Text))
                {
                    // Set properties
                    this.p_Button5.Text = key;
                    // After the fifth digit, box 6 is highlighted. The sixth digit fills it, joins
                    // the six texts into the result (4, 0, 7, 1, 9, 2 gives "407192"), which stops
                    // the timer and raises ResultChanged, and then hides the dialog. The digits
                    // stay in the boxes until the next Show clears them.
                    this.p_Button6.BorderColor = Backend.Global.InfoTextColor;
                }
                else if (string.IsNullOrEmpty(this.p_Button6.Text))
                {
                    // Set properties
                    this.p_Button6.Text = key;

                    // Set result
                    this.Result = this.p_Button1.Text + this.p_Button2.Text + this.p_Button3.Text + this.p_Button4.Text + this.p_Button5.Text + this.p_Button6.Text;

                    // Hide (fallback)
                    this.Hide();
                }

                // Set properties
                this.p_LabelInvalid.Visible = false;
            }
        }

        /// <summary>
        /// Raises the <see cref="ResultChanged"/> event.
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnResultChanged(EventArgs e)
        {
            // Check event
            if (this.ResultChanged is object)
            {
                // Invoke event
                this.ResultChanged.Invoke(this, e);
            }
        }
    }
}
