/*
 * Displays a message panel over its parent and reports which option was chosen. Show snapshots the
 * parent into a background bitmap plus a blurred copy, lays out the icon, close button and up to
 * three option buttons, and either returns 0 at once or awaits GetResult. Button clicks, Return,
 * Escape and the one-second timeout timer each set Result and then call Hide, which turns parent
 * scrolling back on and frees both bitmaps. In blocking mode the Result setter signals a static
 * AsyncAutoResetEvent shared by every instance, which releases that await. Draw paints a gray veil
 * and the rounded panel through an off-screen buffer.
 */
namespace SolnoTia.Frontend
{
    // Import namespaces
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Media;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using RensaRix.Shared;
    using SolnoTia.Backend;

    // Define definition
    public class VirtualDialog : VirtualPanel
    {
        // Define class members
        private static readonly AsyncAutoResetEvent g_DialogComplete = new AsyncAutoResetEvent();

        // Define panel members
        private VirtualButton p_ButtonClose;
        private VirtualIcon p_Icon;

        // Define button members
        private VirtualButton p_Button1;
        private VirtualButton p_Button2;
        private VirtualButton p_Button3;

        // Define header members
        private Bitmap p_BackgroundImage;
        /// <summary>
        /// Set from Show's block argument; while true, every change to Result signals the shared
        /// completion event.
        /// </summary>
        private Boolean p_Block;
        /// <summary>
        /// Parent snapshot shrunk and stretched back by Show so it looks blurred; Draw uses it as
        /// the panel's frosted fill, and Hide disposes it.
        /// </summary>
        private Bitmap p_BlurredImage;
        private String p_Button1Text;
        private String p_Button2Text;
        private String p_Button3Text;
        /// <summary>
        /// Reported by the close button and by Escape; Show clamps negative values to 0.
        /// </summary>
        private Int32 p_CloseResult;
        /// <summary>
        /// Reported by Return and by the timeout; Show clamps negative values to 0, and the value
        /// need not match a visible button.
        /// </summary>
        private Int32 p_DefaultButton;
        /// <summary>
        /// -1 means no choice yet; every value this class assigns later is 0 or more, so the setter
        /// always treats it as a change.
        /// </summary>
        private Int32 p_Result;
        /// <summary>
        /// Timer ticks counted since Show, one per second, compared with p_Timeout.
        /// </summary>
        private Int32 p_Seconds;
        /// <summary>
        /// Stamped by GetResult and read only for the elapsed time in the resume log entry.
        /// </summary>
        private DateTime p_StartTime;
        /// <summary>
        /// Seconds until the default result is reported automatically; 0 or less leaves the timer
        /// stopped.
        /// </summary>
        private Int32 p_Timeout;
        private String p_Title;

        // Define timer members
        private System.Windows.Forms.Timer p_TimerTimeout;

        // Define child events
        public event EventHandler ResultChanged;
        public event EventHandler TitleChanged;

        // Define properties
        public Boolean Block
        {
            get { return p_Block; }
        }
        public Int32 CloseResult
        {
            get { return p_CloseResult; }
        }
        public Int32 DefaultButton
        {
            get { return p_DefaultButton; }
        }
        public Int32 Result
        {
            get { return p_Result; }
            internal set
            {
                // Assigning the current value does nothing: it neither signals nor raises
                // ResultChanged. In blocking mode the shared event is set before ResultChanged
                // handlers run.
                if (!p_Result.Equals(value))
                {
                    p_Result = value;
                    if (p_Block)
                    {
                        // Elapsed time runs from the start stamped in GetResult; the thread named
                        // in this entry is whichever one runs the setter.
                        TimeSpan elapsed = DateTime.UtcNow - p_StartTime;
                        Global.LogEvent(GetType(), "Resuming " + Thread.CurrentThread.Name + " thread, Elapsed time: " + Universal.ConvertTime(elapsed, true, true, ""), false, false, false, "Result", false);
                        Global.LogEvent(GetType(), String.Format("Dialog result: {0}", p_Result), false, false, false, "Result", false);
                        g_DialogComplete.Set();
                    }
                    OnResultChanged(EventArgs.Empty);
                }
            }
        }
        public Int32 Timeout
        {
            get { return p_Timeout; }
        }
        public String Title
        {
            get { return p_Title; }
        }

        // Define constructor
        public VirtualDialog()
        {
            try
            {
                Amount = 0.25f;
                // The children are created hidden and added to VirtualControls, which the buffered
                // Draw pass walks; Show sets their visibility, bounds and labels on every call.
                p_ButtonClose = new VirtualButton();
                p_ButtonClose.BackColor = Global.ControlColorLight;
                p_ButtonClose.ForeColor = Color.Black;
                p_ButtonClose.Image = Properties.Resources.Close;
                p_ButtonClose.MouseClick +=new MouseEventHandler(p_ButtonClose_MouseClick);
                p_ButtonClose.Visible = false;
                VirtualControls.Add(p_ButtonClose);
                // The icon starts as Information; Show replaces its type on every call.
                p_Icon = new VirtualIcon(IconTypes.Information);
                p_Icon.Visible = false;
                VirtualControls.Add(p_Icon);
                p_Button1 = new VirtualButton();
                p_Button1.DrawBackground = true;
                p_Button1.MouseClick += new MouseEventHandler(p_Button1_MouseClick);
                p_Button1.Visible = false;
                VirtualControls.Add(p_Button1);
                p_Button2 = new VirtualButton();
                p_Button2.DrawBackground = true;
                p_Button2.MouseClick += new MouseEventHandler(p_Button2_MouseClick);
                p_Button2.Visible = false;
                VirtualControls.Add(p_Button2);
                p_Button3 = new VirtualButton();
                p_Button3.DrawBackground = true;
                p_Button3.MouseClick += new MouseEventHandler(p_Button3_MouseClick);
                p_Button3.Visible = false;
                VirtualControls.Add(p_Button3);
                p_BackgroundImage = null;
                p_Block = false;
                p_BlurredImage = null;
                p_Button1Text = String.Empty;
                p_Button2Text = String.Empty;
                p_Button3Text = String.Empty;
                p_CloseResult = 0;
                p_DefaultButton = 0;
                p_Result = -1;
                p_Seconds = 0;
                p_StartTime = DateTime.UtcNow;
                p_Timeout = 0;
                p_Title = String.Empty;
                p_TimerTimeout = new System.Windows.Forms.Timer();
                // A 1000 ms Windows Forms timer ticks on the UI thread once a second, which is
                // what lets p_Seconds be read as seconds.
                p_TimerTimeout.Interval = 1000;
                p_TimerTimeout.Tick += new EventHandler(p_TimerTimeout_Tick);
            }
            catch
            {
            }
        }

        // Define Dispose method
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
        }

        // Define draw method
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                // Check whether the panel should not be drawn
                if (!Visible || Alpha.Equals(0f) || Bounds.IsEmpty)
                {
                    // Hidden, fully transparent or empty dialogs draw nothing, not even the parent
                    // snapshot.
                    return;
                }

                // Adjust graphics settings
                Global.AdjustGraphicsParams(g);

                // Check whether background image has been set
                if (p_BackgroundImage != null)
                {
                    // The unblurred snapshot is drawn first at the dialog's Alpha, so the veil and
                    // panel drawn by the overload land on top of it. The overload gets the offset
                    // shifted by -Bounds so it works in the dialog's own coordinates, and it is
                    // told to buffer while Alpha is below 1.
                    Global.DrawImage(g, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width, p_BackgroundImage.Height), Color.White, Alpha, p_BackgroundImage.Width, p_BackgroundImage.Height);
                }

                // Draw the panel
                Draw(g, new Point(-Bounds.X + offset.X, -Bounds.Y + offset.Y), (Alpha < 1f));
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true, "Draw");
            }
        }
        /// <summary>
        /// Paints in layers: a gray veil over the whole control, a drop shadow, the blurred fill
        /// and a gradient panel. A buffered pass then holds the title, message and children, and is
        /// drawn back once at the dialog's Alpha.
        /// </summary>
        public override void Draw(Graphics g, Point offset, Boolean buffered)
        {
            try
            {
                // Define event args
                VirtualDrawEventArgs e = new VirtualDrawEventArgs(g, offset, buffered);

                // Set initial bounds
                Rectangle mainPanelBounds = GetBounds(offset);
                // Buffer-space rectangle starting at (-5, -5); the title, message, blurred copy
                // and children are all placed relative to its corner.
                Rectangle panelBounds = new Rectangle(-5, -5, mainPanelBounds.Width + 5, mainPanelBounds.Height + 5);
                // The panel inset by 5 px on each side; the buffer and bitmap take its size, and
                // the finished bitmap is drawn at its position. Example: a 350 x 310 panel at
                // (325, 150) gives 340 x 300 at (330, 155).
                Rectangle shadowPanelBounds = new Rectangle(mainPanelBounds.X + 5, mainPanelBounds.Y + 5, mainPanelBounds.Width - 10, mainPanelBounds.Height - 10);

                // Set radius
                Single radius = 28;

                // Fill part of the background with a semi-transparent overlay
                using (SolidBrush backBrush = new SolidBrush(Color.FromArgb(Convert.ToInt32(200f * Alpha), Color.Gray)))
                {
                    // Veil alpha is 200 times Alpha: 50 at the starting Alpha of 0.25, and 200 at
                    // Alpha 1.
                    g.FillRectangle(backBrush, 0, 0, Width, Height);
                }

                // Draw shadow behind panel
                Global.DrawShadow(g, new RectangleF(mainPanelBounds.X + 6, mainPanelBounds.Y + 20, mainPanelBounds.Width - 12, (mainPanelBounds.Height - 3)), Color.Black, 20);

                // Check whether blurred image has been set
                if (p_BlurredImage != null)
                {
                    // The blurred snapshot fills the rounded panel first, and the 240-of-255 alpha
                    // gradient drawn over it lets it show through faintly.
                    using (TextureBrush backBrush = new TextureBrush(p_BlurredImage))
                    {
                        Global.FillRoundedRectangle(g, mainPanelBounds, backBrush, radius);
                    }
                }

                // Fill panel background
                using (LinearGradientBrush panelBackBrush = new LinearGradientBrush(mainPanelBounds, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                {
                    Global.FillRoundedRectangle(g, mainPanelBounds, panelBackBrush, radius);
                }

                // Allocate buffer for the panel
                using (BufferedGraphics bufferedGraph = BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, shadowPanelBounds.Width, shadowPanelBounds.Height)))
                {
                    // Panel contents are drawn into a buffer, which is rendered into panelGraph;
                    // panelGraph is then drawn once with Alpha, so the whole panel fades as one
                    // image.
                    using (Bitmap panelGraph = new Bitmap(shadowPanelBounds.Width, shadowPanelBounds.Height, bufferedGraph.Graphics))
                    {
                        using (Graphics panelG = Graphics.FromImage(panelGraph))
                        {
                            // Redefine event args
                            e = new VirtualDrawEventArgs(bufferedGraph.Graphics, offset, buffered);

                            // Adjust panel graphics settings
                            Global.AdjustGraphicsParams(bufferedGraph.Graphics);

                            // Check whether blurred image has been set
                            if (p_BlurredImage != null)
                            {
                                // After the bitmap is placed at shadowPanelBounds, this position
                                // comes out at the offset passed in, the same origin used for the
                                // children.
                                Global.DrawImage(bufferedGraph.Graphics, p_BlurredImage, new Rectangle(-mainPanelBounds.X + panelBounds.X + offset.X, -mainPanelBounds.Y + panelBounds.Y + offset.Y, p_BlurredImage.Width, p_BlurredImage.Height), Color.White, Alpha, p_BlurredImage.Width, p_BlurredImage.Height);
                            }

                            // Fill background
                            using (LinearGradientBrush backBrush = new LinearGradientBrush(panelBounds, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                            {
                                bufferedGraph.Graphics.FillRectangle(backBrush, panelBounds);
                            }

                            // Draw before panel
                            OnBeforeDraw(e);

                            // Check whether title is not empty
                            if (!String.IsNullOrEmpty(p_Title))
                            {
                                // The title starts 20 px in from the panel's left and top edges:
                                // 15 px in the buffer, which itself sits 5 px inset.
                                Global.DrawString(bufferedGraph.Graphics, p_Title, Font, ForeColor, new Rectangle(panelBounds.X + 20, panelBounds.Y + 20, panelBounds.Width - 74, 32), StringAlignment.Near, StringAlignment.Center, true, true, false, null);
                            }

                            // Check whether text is not empty
                            if (!String.IsNullOrEmpty(Text))
                            {
                                // Message text fills a 130 px band starting 120 px below the panel
                                // top, centred both ways.
                                Global.DrawString(bufferedGraph.Graphics, Text, Font, ForeColor, new Rectangle(panelBounds.X + 20, panelBounds.Y + 120, panelBounds.Width - 41, 130), StringAlignment.Center, StringAlignment.Center, true, false, false, null);
                            }

                            // Draw controls
                            foreach (VirtualControl control in VirtualControls)
                            {
                                // This offset cancels the buffer's placement: a child at (x, y) in
                                // dialog coordinates lands at (x, y) plus offset once the bitmap
                                // is drawn at shadowPanelBounds. Example at offset 0 with Width
                                // 1000: Button1 at x 345 is drawn at buffer x 15 and ends up at x
                                // 345.
                                control.Draw(bufferedGraph.Graphics, new Point(-mainPanelBounds.X + (panelBounds.X + offset.X), -mainPanelBounds.Y + (panelBounds.Y + offset.Y)));
                            }

                            // Draw after panel
                            OnAfterDraw(e);

                            // Render new bitmap
                            bufferedGraph.Render(panelG);

                            // Draw panel back to main graphics
                            Global.DrawImage(g, panelGraph, shadowPanelBounds, Color.White, Alpha, shadowPanelBounds.Width, shadowPanelBounds.Height);
                        }
                    }
                }
            }
            catch (Win32Exception exception)
            {
                // Win32 failures are logged as a message string rather than with the exception
                // object.
                Global.LogEvent(GetType(), "Win32 exception: " + exception.Message, false, false, false, "Draw", false);
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true, "Draw");
            }
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                var isHandled = false;
                // The typed character is compared as a Keys value: carriage return is 13,
                // Keys.Return, and escape is 27, Keys.Escape.
                switch ((Keys)e.KeyChar)
                {
                    case Keys.Return:
                        // Return reports the default value, even one that matches no visible
                        // button, and still falls through to the base handler.
                        Result = p_DefaultButton;
                        Hide();
                        break;

                    case Keys.Escape:
                        // Escape reports the close value even when the close button is hidden, and
                        // returns so the base handler never sees the key.
                        Result = p_CloseResult;
                        Hide();
                        return;
                }
                if (!isHandled)
                {
                    base.OnKeyPress(e);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Bounds are taken at offset (0, 0), the dialog's own coordinates, like e.Location; a
        /// click outside the panel only beeps and still reaches the base handler.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Get bounds
            Rectangle bounds = GetBounds(new Point(0, 0));

            // Check whether the mouse click was perfomed outside of the dialog bounds
            if (!bounds.Contains(e.Location))
            {
                // Play sounds
                SystemSounds.Beep.Play();
            }

            // Raise evemt
            base.OnMouseClick(e);
        }
        /// <summary>
        /// Every finishing path sets Result before calling Hide: the option buttons report the
        /// fixed values 1, 2 and 3, and the close button reports p_CloseResult.
        /// </summary>
        private void p_ButtonClose_MouseClick(object sender, MouseEventArgs e)
        {
            Result = p_CloseResult;

            Hide();
        }
        private void p_Button1_MouseClick(object sender, MouseEventArgs e)
        {
            Result = 1;

            Hide();
        }
        private void p_Button2_MouseClick(object sender, MouseEventArgs e)
        {
            Result = 2;

            Hide();
        }
        private void p_Button3_MouseClick(object sender, MouseEventArgs e)
        {
            Result = 3;

            Hide();
        }
        private void p_TimerTimeout_Tick(object sender, EventArgs e)
        {
            try
            {
                // Example with a 10 s timeout: after the third tick the default button reads "OK
                // (7)", and the tenth tick stops the timer, reports the default value and hides
                // the dialog.
                p_Seconds += 1;

                // Check whether the timeout was reached
                if (p_Seconds >= p_Timeout)
                {
                    p_TimerTimeout.Stop();
                    Result = p_DefaultButton;
                    Hide();
                }
                else
                {
                    // Only the first button marked Default gets the countdown label; the timeout
                    // fires whether or not any button is marked.
                    if (p_Button1.Default)
                    {
                        p_Button1.Text = String.Format("{0} ({1})", p_Button1Text, p_Timeout - p_Seconds);
                    }
                    else if (p_Button2.Default)
                    {
                        p_Button2.Text = String.Format("{0} ({1})", p_Button2Text, p_Timeout - p_Seconds);
                    }
                    else if (p_Button3.Default)
                    {
                        p_Button3.Text = String.Format("{0} ({1})", p_Button3Text, p_Timeout - p_Seconds);
                    }
                }

                // Invalidate
                Invalidate();
            }
            catch (Exception exception)
            {
                Global.LogEvent(GetType(), exception, false, true, true, "p_TimerTimeout_Tick");
            }
        }
        /// <summary>
        /// The panel is 350 px wide, centred on the control's width, 150 px from the top, and 250
        /// px tall plus 60 px per visible option button. Example: Width 1000 with two buttons at
        /// offset 0 gives (325, 150, 350, 370).
        /// </summary>
        public Rectangle GetBounds(Point offset)
        {
            // Define rect's members
            Rectangle rect = new Rectangle(offset.X + (Width / 2 - 175), offset.Y + 150, 350, 250);

            // Set rect's height
            if (p_Button1.Visible){rect.Height += 60;}
            if (p_Button2.Visible){rect.Height += 60;}
            if (p_Button3.Visible) {  rect.Height += 60;}

            // Return rect
            return rect;
        }
        public void Hide()
        {
            // The timeout timer is stopped first so no later tick reports the default result after
            // another path has finished. Alpha then goes back to 0.25, the value Show also starts
            // from.
            try
            {
                // Define nullables
                VirtualPanel virtualPanel = null;
                VirtualUserControl virtualUserControl = null;

                // Stop timers
                p_TimerTimeout.Stop();

                // Set alpha
                Alpha = 0.25f;

                // Set visibility
                Visible = false;

                // Check whether parent is not null
                if (Parent != null)
                {
                    // Check whether parent is a user control
                    virtualUserControl = Parent as VirtualUserControl;
                    // The three parent checks are independent. Each visible match gets AutoScroll
                    // set to true, whatever it was before Show, and is repainted.
                    if (virtualUserControl is VirtualUserControl)
                    {
                        // Check whether virtual user control is visible
                        if (virtualUserControl.Visible)
                        {
                            // Set properties
                            virtualUserControl.AutoScroll = true;

                            // Invalidate
                            virtualUserControl.Invalidate();
                        }
                    }

                    // Check whether parent is a panel
                    virtualPanel = Parent as VirtualPanel;
                    // A panel counts only when it is visible with Alpha above 0, the same test
                    // Show used.
                    if (virtualPanel is VirtualPanel)
                    {
                        // Check whether virtual panel is visible
                        if (virtualPanel.Visible && (virtualPanel.Alpha > 0))
                        {
                            // Set properties
                            virtualPanel.AutoScroll = true;

                            // Invalidate
                            virtualPanel.Invalidate();
                        }
                    }

                    // Check whether parent is a UI
                    if ((Parent as UI) is UI ui)
                    {
                        // Check whether UI is visible
                        if (ui.Visible)
                        {
                            // Set properties
                            ui.AutoScroll = true;

                            // Invalidate
                            ui.Invalidate(false, true);
                        }
                    }
                }

                // Dispose blurred bitmap
                if (p_BlurredImage != null)
                {
                    // Both snapshots live only between Show and Hide; disposing and nulling them
                    // stops Draw from painting them and lets the next Show create fresh ones.
                    p_BlurredImage.Dispose();
                    p_BlurredImage = null;
                }

                // Dispose background bitmap
                if (p_BackgroundImage != null)
                {
                    p_BackgroundImage.Dispose();
                    p_BackgroundImage = null;
                }

                // Raise event
                OnHidden(EventArgs.Empty);
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true, "Hide");
            }
        }
        /// <summary>
        /// Returns the chosen value when block is true and 0 at once when it is false. When an
        /// exception is caught, it returns the current p_Result, which is -1 if nothing has been
        /// chosen.
        /// </summary>
        public async Task<Int32> Show(String text, String title = "", IconTypes iconType = IconTypes.Information, String button1 = "OK", String button2 = "", String button3 = "", Boolean block = true, Boolean canExit = true, Boolean closeable = true, Int32 closeResult = 0, Int32 defaultButton = 1, Int32 timeout = 0)
        {
            try
            {
                // Define nullables
                VirtualPanel virtualPanel = null;
                VirtualUserControl virtualUserControl = null;

                // Define the button's vertical starting coordinates
                Int32 buttonY = 390;

                // Define origin
                Point origin = new Point();

                // Define panel bounds
                Rectangle panelBounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

                // Set text
                Text = text;

                // Set nullables
                p_Block = block;
                p_Button1Text = button1;
                p_Button2Text = button2;
                p_Button3Text = button3;
                p_CloseResult = closeResult;
                p_DefaultButton = defaultButton;
                // Show overwrites the settings from any earlier call, so an instance can be shown
                // again. p_Result is reset directly, so no ResultChanged fires. The clamps below
                // keep the close and default values at 0 or more, so a later result always differs
                // from -1.
                p_Result = -1;
                p_Seconds = 0;
                p_Timeout = timeout;
                p_Title = title;

                // Check whether closeResult is invalid
                if (p_CloseResult < 0) { p_CloseResult = 0; }

                // Check whether defaultButton is invalid
                if (defaultButton < 0) { defaultButton = 0; p_DefaultButton = 0; }

                // Check whether parent is not null
                if (Parent != null)
                {
                    // Check whether parent is a user control
                    virtualUserControl = Parent as VirtualUserControl;
                    // A later visible match overrides panelBounds. Each visible parent is scrolled
                    // to its origin with AutoScroll off, so the snapshot shows it unscrolled; Hide
                    // turns AutoScroll back on.
                    if (virtualUserControl is VirtualUserControl)
                    {
                        // Check whether virtual user control is visible
                        if (virtualUserControl.Visible)
                        {
                            // Redefine panel bounds
                            panelBounds = virtualUserControl.Bounds;

                            // Set properties
                            virtualUserControl.HorizontalScroll.Value = 0;
                            virtualUserControl.VerticalScroll.Value = 0;
                            virtualUserControl.AutoScroll = false;

                            // Invalidate
                            virtualUserControl.Invalidate();
                        }
                    }

                    // Check whether parent is a panel
                    virtualPanel = Parent as VirtualPanel;
                    if (virtualPanel is VirtualPanel)
                    {
                        // Check whether virtual panel is visible
                        if (virtualPanel.Visible && (virtualPanel.Alpha > 0))
                        {
                            // Redefine panel bounds
                            panelBounds = virtualPanel.Bounds;

                            // Set properties
                            virtualPanel.HorizontalScroll.Value = 0;
                            virtualPanel.VerticalScroll.Value = 0;
                            virtualPanel.AutoScroll = false;

                            // Invalidate
                            virtualPanel.Invalidate();
                        }
                    }

                    // Check whether parent is a UI
                    if ((Parent as UI) is UI ui)
                    {
                        // Check whether UI is visible
                        if (ui.Visible)
                        {
                            // Redefine panel bounds
                            panelBounds = ui.Bounds;

                            // Set properties
                            ui.HorizontalScroll.Value = 0;
                            ui.VerticalScroll.Value = 0;
                            ui.AutoScroll = false;
                            ui.UpdateBounds(true);

                            // Invalidate
                            ui.Invalidate(false, true);
                        }
                    }

                    // Draw background image
                    p_BackgroundImage = new Bitmap(panelBounds.Width, panelBounds.Height);
                    p_BlurredImage = new Bitmap(panelBounds.Width, panelBounds.Height);
                    // User control and panel parents draw themselves into the snapshot at (0, 0).
                    // For any parent, ID cards and category panels among its child controls are
                    // drawn in too; other child controls are left out.
                    using (Graphics backGraph = Graphics.FromImage(p_BackgroundImage))
                    {
                        // Adjust graphics settings
                        Global.AdjustGraphicsParams(backGraph);

                        // Check whether the parent is a user control
                        if (virtualUserControl is VirtualUserControl)
                        {
                            // Check whether virtual user control is visible
                            if (virtualUserControl.Visible)
                            {
                                // Draw
                                virtualUserControl.Draw(backGraph, origin);
                            }
                        }
                        // Check whether the parent is a panel
                        if (virtualPanel is VirtualPanel)
                        {
                            // Check whether virtual panel is visible
                            if (virtualPanel.Visible && (virtualPanel.Alpha > 0))
                            {
                                // Draw
                                virtualPanel.Draw(backGraph, origin);
                            }
                        }

                        // Draw other controls
                        foreach (Control parentControl in Parent.Controls)
                        {
                            // Check whether control is an ID card
                            VirtualIDCard parentIDCard = parentControl as VirtualIDCard;
                            if (parentIDCard != null)
                            {
                                // ID cards are drawn straight into the snapshot at (0, 0) with
                                // their buffered flag set.
                                parentIDCard.Draw(backGraph, origin, true);
                            }

                            // Check whether control is a category panel
                            VirtualCategoryPanel parentCategoryPanel = parentControl as VirtualCategoryPanel;
                            if (parentCategoryPanel != null)
                            {
                                // Redefine bounds
                                panelBounds = new Rectangle(0, 0, parentCategoryPanel.Bounds.Width, parentCategoryPanel.Bounds.Height);
                                // Category panels go through their own buffer at their own size
                                // and are copied into the snapshot at their bounds. panelBounds is
                                // reassigned to that local size, and later steps read the bitmaps'
                                // own sizes instead.
                                Rectangle parentCategoryPanelBounds = new Rectangle(parentCategoryPanel.Bounds.X + origin.X, parentCategoryPanel.Bounds.Y + origin.Y, panelBounds.Width, panelBounds.Height);

                                // Allocate buffer for panel
                                using (BufferedGraphics bufferedGraph = BufferedGraphicsManager.Current.Allocate(backGraph, panelBounds))
                                {
                                    using (Bitmap mainGraph = new Bitmap(panelBounds.Width, panelBounds.Height, bufferedGraph.Graphics))
                                    {
                                        using (Graphics mainG = Graphics.FromImage(mainGraph))
                                        {
                                            // Adjust panel graphics settings
                                            Global.AdjustGraphicsParams(bufferedGraph.Graphics);

                                            // Draw categories
                                            parentCategoryPanel.Draw(bufferedGraph.Graphics, new Point(origin.X, origin.Y), (Alpha < 1f));

                                            // Render new bitmap
                                            bufferedGraph.Render(mainG);

                                            // Draw panel back to main graphics
                                            Global.DrawImage(backGraph, mainGraph, parentCategoryPanelBounds, Color.White, 1, panelBounds.Width, panelBounds.Height);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Draw blurred image
                    using (Bitmap scaledGraph = new Bitmap(p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8))
                    {
                        // Blur by resampling: the snapshot is shrunk to an eighth in each
                        // direction, then stretched back so interpolation smears the detail.
                        // Example: 1600 x 900 becomes 200 x 112 through integer division, then
                        // 1600 x 900 again. A snapshot under 8 px in either direction gives a
                        // zero-size bitmap, which throws.
                        using (Graphics scaledG = Graphics.FromImage(scaledGraph))
                        {
                            // Adjust graphics settings
                            Global.AdjustGraphicsParams(scaledG);

                            // Draw background image
                            Global.DrawImage(scaledG, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8), Color.White, 1, p_BackgroundImage.Width, p_BackgroundImage.Height);
                        }
                        using (Graphics blurredG = Graphics.FromImage(p_BlurredImage))
                        {
                            // Adjust graphics settings
                            Global.AdjustGraphicsParams(blurredG);

                            // Draw blurred image
                            blurredG.DrawImage(scaledGraph, 0, 0, p_BlurredImage.Width, p_BlurredImage.Height);
                        }
                    }
                }

                // Set alpha
                Alpha = 0.25f;

                // Set visibility
                Visible = true;

                // Bring to front
                BringToFront();

                // Display close button
                p_ButtonClose.Visible = closeable;

                // Check whether the close button should be displayed
                if (p_ButtonClose.Visible)
                {
                    // Layout uses the panel from GetBounds, whose left edge is Width / 2 - 175.
                    // The close button is 32 px square, 20 px below the panel top and 19 px from
                    // its right edge.
                    p_ButtonClose.SetBounds(Width / 2 + 124, 170, 32, 32);
                }

                // Display icon
                p_Icon.IconType = iconType;
                p_Icon.Visible = true;
                // The icon is 64 px square, centred horizontally, 70 px below the panel top.
                p_Icon.SetBounds(Width / 2 - 32, 220, 64, 64);

                // Check whether button 1 text is not empty
                p_Button1.Visible = !String.IsNullOrEmpty(p_Button1Text);
                // An empty label hides the button. Visible buttons are 310 px wide, 20 px in from
                // each panel side, and stack 60 px apart from y 390, skipping hidden ones, which
                // matches the 60 px GetBounds adds per visible button. Example: labels "OK", ""
                // and "Cancel" put OK at 390 and Cancel at 450.
                if (p_Button1.Visible)
                {
                    // Set bounds
                    p_Button1.SetBounds(Width / 2 - 155, buttonY, 310, 50);

                    // Set button name
                    p_Button1.Text = p_Button1Text;

                    // Check whether button 1 is the defeault button
                    if (defaultButton.Equals(1))
                    {
                        // The default button is black with white text, and the others use a
                        // darkened control color. With a positive timeout the default label also
                        // shows the seconds left, "OK (10)" for a 10 s timeout, which each tick
                        // counts down.
                        p_Button1.BackColor = Color.Black;
                        p_Button1.Default = true;
                        p_Button1.ForeColor = Color.White;
                    }
                    else
                    {
                        p_Button1.BackColor = Global.Darken(Global.ControlColor, 30);
                        p_Button1.Default = false;
                        p_Button1.ForeColor = Color.Black;
                    }

                    // Check whether button 1 is the defeault button and timeout is positive
                    if (p_Button1.Default && (p_Timeout > 0))
                    {
                        // Set button name (default button)
                        p_Button1.Text = String.Format("{0} ({1})", p_Button1Text, p_Timeout - p_Seconds);
                    }

                    // Increase height
                    buttonY += 60;
                }

                // Check whether button 2 text is not empty
                p_Button2.Visible = !String.IsNullOrEmpty(p_Button2Text);
                // Buttons 2 and 3 follow the same rules, each taking the next free 60 px row.
                if (p_Button2.Visible)
                {
                    // Set bounds
                    p_Button2.SetBounds(Width / 2 - 155, buttonY, 310, 50);

                    // Set button name
                    p_Button2.Text = p_Button2Text;

                    // Check whether button 2 is the defeault button
                    if (defaultButton.Equals(2))
                    {
                        p_Button2.BackColor = Color.Black;
                        p_Button2.Default = true;
                        p_Button2.ForeColor = Color.White;
                    }
                    else
                    {
                        p_Button2.BackColor = Global.Darken(Global.ControlColor, 30);
                        p_Button2.Default = false;
                        p_Button2.ForeColor = Color.Black;
                    }

                    // Check whether button 2 is the defeault button and timeout is positive
                    if (p_Button2.Default && (p_Timeout > 0))
                    {
                        // Set button name (default button)
                        p_Button2.Text = String.Format("{0} ({1})", p_Button2Text, p_Timeout - p_Seconds);
                    }

                    // Increase height
                    buttonY += 60;
                }

                // Check whether button 3 text is not empty
                p_Button3.Visible = !String.IsNullOrEmpty(p_Button3Text);
                if (p_Button3.Visible)
                {
                    // Set bounds
                    p_Button3.SetBounds(Width / 2 - 155, buttonY, 310, 50);

                    // Set button name
                    p_Button3.Text = p_Button3Text;

                    // Check whether button 3 is the defeault button
                    if (defaultButton.Equals(3))
                    {
                        p_Button3.BackColor = Color.Black;
                        p_Button3.Default = true;
                        p_Button3.ForeColor = Color.White;
                    }
                    else
                    {
                        p_Button3.BackColor = Global.Darken(Global.ControlColor, 30);
                        p_Button3.Default = false;
                        p_Button3.ForeColor = Color.Black;
                    }

                    // Check whether button 3 is the defeault button and timeout is positive
                    if (p_Button3.Default && (p_Timeout > 0))
                    {
                        // Set button name (default button)
                        p_Button3.Text = String.Format("{0} ({1})", p_Button3Text, p_Timeout - p_Seconds);
                    }

                    // Increase height
                    buttonY += 60;
                }

                // Start show timer
                TimerShow.Start();

                // Check whether timeout is not zero
                if (p_Timeout > 0)
                {
                    // The timeout timer runs only for a positive timeout; TimerShow from the base
                    // panel starts on every call.
                    p_TimerTimeout.Start();
                }

                // Check whether blocking is toggled on
                if (p_Block)
                {
                    // The caller's await resumes when the shared completion event is signalled,
                    // which this class does when Result changes while p_Block is true.
                    return await GetResult();
                }

                // Non-blocking calls return 0 at once; since 0 is also a possible result, such
                // callers read Result or handle ResultChanged.
                return 0;
            }
            catch (Win32Exception exception)
            {
                // Failures return p_Result, which is -1 unless a result arrived before the
                // exception.
                Global.LogEvent(GetType(), "Win32 exception: " + exception.Message, false, false, false, "Show", false);

                return p_Result;
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true, "Show");

                return p_Result;
            }
        }
        /// <summary>
        /// The icon gets a 15 px and each option button a 16 px bold Global.InterBold font, sized
        /// in pixels with character set 0. The close button and the dialog's own Font are left
        /// unchanged, and new Font objects are created on each call.
        /// </summary>
        public void UpdateFonts()
        {
            try
            {
                // DEfine setttings
                GraphicsUnit fontUnit = GraphicsUnit.Pixel;
                Byte fontGDiCharSet = 0;

                // Set fonts
                p_Icon.Font = new Font(Global.InterBold, 15f, FontStyle.Bold, fontUnit, fontGDiCharSet);
                p_Button1.Font = new Font(Global.InterBold, 16f, FontStyle.Bold, fontUnit, fontGDiCharSet);
                p_Button2.Font = new Font(Global.InterBold, 16f, FontStyle.Bold, fontUnit, fontGDiCharSet);
                p_Button3.Font = new Font(Global.InterBold, 16f, FontStyle.Bold, fontUnit, fontGDiCharSet);
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true, "UpdateFonts");
            }
        }
        /// <summary>
        /// Stamps the start time for the elapsed-time log and gives the current thread the name
        /// "SolnoTia" only if it has none, so the log lines show a name. It then awaits the static
        /// event and returns the value the setter stored before signalling.
        /// </summary>
        private async Task<Int32> GetResult()
        {
            // Set start time
            p_StartTime = DateTime.UtcNow;

            // Check whether thread doesn't have a name
            if (Thread.CurrentThread.Name == null)
            {
                // Provide thread a name
                Thread.CurrentThread.Name = "SolnoTia";
            }

            // Log event
            Global.LogEvent(GetType(), "Blocking " + Thread.CurrentThread.Name + " thread and awaiting user response...", false, false, false, "GetResult", false);

            // Wait async
            await g_DialogComplete.WaitAsync();

            // Return result
            return p_Result;
        }
        protected virtual void OnResultChanged(EventArgs e)
        {
            if (ResultChanged != null)
            {
                ResultChanged(this, e);
            }
        }
        protected virtual void OnTitleChanged(EventArgs e)
        {
            if (TitleChanged != null)
            {
                TitleChanged(this, e);
            }
        }
    }
}
