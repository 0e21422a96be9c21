/*
 * Shows a modal-style feedback card over its parent and hands the typed comment back to an
 * awaiting caller. Show captures the parent into a snapshot bitmap and builds a blurred copy by
 * shrinking it eightfold and stretching it back. It then fills in the texts, makes the panel
 * visible and awaits GetResult, which waits on the static g_DialogComplete event. The submit,
 * cancel and close buttons and the Return and Escape keys all go through the Result setter, which
 * sets that event and so releases the waiting Show. Hide restores the parent's scrolling and
 * disposes both bitmaps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Only the email and comment boxes are real WinForms controls in Controls; every other element
    /// is a virtual control that the buffered Draw paints itself.
    /// </summary>
    public class VirtualFeedbackDialog : VirtualPanel
    {
        #region Variables
        VirtualButton p_ButtonClose;
        VirtualIcon p_Icon;
        VirtualLabel p_LabelComments;
        CustomTextBox p_TextEmail;
        CustomRichTextBox p_TextComments;
        VirtualButton p_ButtonSubmit;
        VirtualButton p_ButtonCancel;

        /// <summary>
        /// Unblurred snapshot of the parent taken in Show; Draw paints it full size behind the
        /// card, and Hide disposes it.
        /// </summary>
        Bitmap p_BackgroundImage;
        /// <summary>
        /// Copy of the snapshot blurred by scaling, used as the card's backdrop texture; it has the
        /// same size as p_BackgroundImage.
        /// </summary>
        Bitmap p_BlurredImage;
        /// <summary>
        /// Copied into Show from its argument and read by OnShown, which decides the email box's
        /// visibility and the comment box's layout.
        /// </summary>
        bool p_EmailVisible;
        /// <summary>
        /// Emptied by Show before each wait, so the first assignment through the setter always
        /// signals, even when it assigns an empty string.
        /// </summary>
        string p_Result;
        /// <summary>
        /// Reset by GetResult when the wait begins; the Result setter subtracts it to log how long
        /// the user took.
        /// </summary>
        DateTime p_StartTime;
        string p_Title;

        /// <summary>
        /// Static, so one event is shared by every instance: a Result set on any dialog sets the
        /// event that any pending GetResult awaits.
        /// </summary>
        static readonly AsyncAutoResetEvent g_DialogComplete = new();
        #endregion

        #region Delegates and Events
        public event EventHandler ResultChanged;
        public event EventHandler TitleChanged;
        #endregion

        #region Properties
        public bool EmailVisible
        {
            get
            {
                return p_EmailVisible;
            }
        }

        public string Result
        {
            get
            {
                return p_Result;
            }
            // A value is accepted when the stored result is empty or differs from it. Assigning
            // the same non-empty text twice is ignored and does not signal a second time.
            internal set
            {
                if (String.IsNullOrEmpty(p_Result) || !p_Result.Equals(value))
                {
                    p_Result = value;
                    TimeSpan elapsedTime = DateTime.UtcNow - p_StartTime;

                    Global.LogEvent(GetType(), "Resuming " + System.Threading.Thread.CurrentThread.Name + " thread, Elapsed time: " + Universal.ConvertTime(elapsedTime, true, true, ""), false, false, false, nameof(Result), false);
                    Global.LogEvent(GetType(), "Dialog result: " + p_Result, false, false, false, nameof(Result), false);

                    // Setting the shared event lets the await in GetResult continue, which returns
                    // p_Result to Show.
                    g_DialogComplete!.Set();

                    OnResultChanged(EventArgs.Empty);
                }
            }
        }

        public CustomTextBox TextEmail
        {
            get
            {
                return p_TextEmail;
            }
        }

        public CustomRichTextBox TextComments
        {
            get
            {
                return p_TextComments;
            }
        }

        public string Title
        {
            get
            {
                return p_Title;
            }
        }
        #endregion

        #region Constructors
        public VirtualFeedbackDialog()
        {
            try
            {
                // Submit starts disabled; p_TextComments_TextChanged enables it once the comment
                // holds something besides whitespace.
                Amount = 0.25f;

                p_ButtonClose = new VirtualButton();
                p_ButtonClose.BackColor = Global.ControlColorLight;
                p_ButtonClose.ForeColor = Color.Black;
                p_ButtonClose.Image = Resources.Close;
                p_ButtonClose.MouseClick += p_ButtonClose_MouseClick;
                p_ButtonClose.SetBounds(696, 140, 32, 32);
                VirtualControls.Add(p_ButtonClose);

                p_Icon = new VirtualIcon(IconTypes.Information);
                p_Icon.Visible = false;
                VirtualControls.Add(p_Icon);

                p_LabelComments = new VirtualLabel();
                p_LabelComments.Alignment = StringAlignment.Near;
                p_LabelComments.ForeColor = Global.LabelColor;
                p_LabelComments.SetBounds(275, 330, 447, 32);
                p_LabelComments.Text = String.Empty;
                VirtualControls.Add(p_LabelComments);

                p_TextEmail = new CustomTextBox();
                p_TextEmail.BackColor = Global.ControlColorLight;
                p_TextEmail.BorderStyle = BorderStyle.None;
                p_TextEmail.ForeColor = Color.Black;
                p_TextEmail.MaxLength = 100;
                p_TextEmail.SetBounds(275, 363, 447, 20, BoundsSpecified.All);
                // Both text boxes stay hidden until OnShown; Hide hides them again so they do not
                // float above the parent after the card closes.
                p_TextEmail.Visible = false;
                Controls.Add(p_TextEmail);

                p_TextComments = new CustomRichTextBox();
                p_TextComments.BackColor = Global.ControlColorLight;
                p_TextComments.BorderStyle = BorderStyle.None;
                p_TextComments.ForeColor = Color.Black;
                // Comments are capped at 250 characters and the email at 100.
                p_TextComments.MaxLength = 250;
                p_TextComments.Multiline = true;
                p_TextComments.TextChanged += p_TextComments_TextChanged;
                p_TextComments.ScrollBars = RichTextBoxScrollBars.Vertical;
                // The comment box's bounds here are the email-visible layout; OnShown resets them
                // on every show for the chosen layout.
                p_TextComments.SetBounds(275, 403, 447, 80, BoundsSpecified.All);
                p_TextComments.Visible = false;
                Controls.Add(p_TextComments);

                p_ButtonSubmit = new VirtualButton();
                p_ButtonSubmit.BackColor = Global.ButtonColor2;
                p_ButtonSubmit.DisabledColor = Color.White;
                p_ButtonSubmit.DrawBackground = true;
                p_ButtonSubmit.Enabled = false;
                p_ButtonSubmit.ForeColor = Color.White;
                p_ButtonSubmit.MouseClick += p_ButtonSubmit_MouseClick;
                p_ButtonSubmit.SetBounds(270, 506, 224, 50);
                VirtualControls.Add(p_ButtonSubmit);

                p_ButtonCancel = new VirtualButton();
                p_ButtonCancel.BackColor = Global.Darken(Global.ControlColor, 30);
                p_ButtonCancel.DrawBackground = true;
                p_ButtonCancel.ForeColor = Color.Black;
                p_ButtonCancel.MouseClick += p_ButtonCancel_MouseClick;
                p_ButtonCancel.SetBounds(504, 506, 224, 50);
                VirtualControls.Add(p_ButtonCancel);

                p_BackgroundImage = null;
                p_BlurredImage = null;
                p_EmailVisible = false;
                p_Result = String.Empty;
                p_StartTime = DateTime.UtcNow;
                p_Title = String.Empty;
            }
            catch
            {

            }
        }
        #endregion

        #region Methods
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Skips all drawing while hidden, transparent or zero-sized. The background snapshot is
        /// drawn at the origin, and the offset passed to the buffered overload subtracts Bounds so
        /// the card is positioned relative to this panel.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Alpha.Equals(0f) || Bounds.IsEmpty)
                    return;

                Global.AdjustGraphicsParams(g);

                if (p_BackgroundImage != null)
                    Global.DrawImage(g, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width, p_BackgroundImage.Height), Color.White, Alpha, p_BackgroundImage.Width, p_BackgroundImage.Height);

                Draw(g, new Point(-Bounds.X + offset.X, -Bounds.Y + offset.Y), Alpha < 1f);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, nameof(Draw));
            }
        }

        /// <summary>
        /// Paints the dimmed backdrop and shadow straight onto g, then draws the card's contents
        /// into an off-screen buffer and blits that buffer to r3 with the current Alpha.
        /// </summary>
        public override void Draw(Graphics g, Point offset, bool buffered)
        {
            try
            {
                VirtualDrawEventArgs e = new(g, offset, buffered);
                // r1 is the card area in surface coordinates. r2 is the card area in buffer
                // coordinates, starting at -5 so the buffer origin lines up with r3. r3 is r1
                // shrunk by 5 on each side; for a 500x455 card it is 490x445.
                Rectangle r1 = GetBounds(offset);
                Rectangle r2 = new(-5, -5, r1.Width + 5, r1.Height + 5);
                Rectangle r3 = new(r1.X + 5, r1.Y + 5, r1.Width - 10, r1.Height - 10);

                float rad = 28f;

                // The grey wash's alpha scales with the fade, so it runs from 50 at Alpha 0.25 up
                // to 200 when fully shown.
                using (SolidBrush textureBrush = new(Color.FromArgb(Convert.ToInt32(200f * Alpha), Color.Gray)))
                    g.FillRectangle(textureBrush, 0, 0, Width, Height);

                Global.DrawShadow(g, new RectangleF(r1.X + 6, r1.Y + 20, r1.Width - 12, r1.Height - 3), Color.Black, 20f);

                if (p_BlurredImage != null)
                {
                    using TextureBrush textureBrush = new(p_BlurredImage);
                    Global.FillRoundedRectangle(g, r1, textureBrush, rad);
                }

                using (LinearGradientBrush lgb1 = new(r1, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                    Global.FillRoundedRectangle(g, r1, lgb1, rad);

                // The buffer, the bitmap and the bitmap's Graphics have the same size as r3;
                // bg.Render copies the buffer into b, which is then scaled into r3.
                using (BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, r3.Width, r3.Height)))
                using (Bitmap b = new(r3.Width, r3.Height, bg.Graphics))
                using (Graphics bg2 = Graphics.FromImage(b))
                {
                    e = new VirtualDrawEventArgs(bg.Graphics, offset, buffered);
                    Global.AdjustGraphicsParams(bg.Graphics);

                    if (p_BlurredImage != null)
                        Global.DrawImage(bg.Graphics, p_BlurredImage, new Rectangle(-r1.X + r2.X + offset.X, -r1.Y + r2.Y + offset.Y, p_BlurredImage.Width, p_BlurredImage.Height), Color.White, Alpha, p_BlurredImage.Width, p_BlurredImage.Height);

                    using (LinearGradientBrush lgb1 = new(r2, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                        bg.Graphics.FillRectangle(lgb1, r2);

                    OnBeforeDraw(e);

                    // Title and body text are placed at fixed heights, buffer y 15 and 152, and
                    // leave 46 pixels of width for the close button and margins.
                    if (!String.IsNullOrEmpty(p_Title))
                        Global.DrawString(bg.Graphics, p_Title, Font, ForeColor, new Rectangle(r2.X + 20, r2.Y + 20, r2.Width - 46, 32), StringAlignment.Center, StringAlignment.Center, true);

                    if (!String.IsNullOrEmpty(Text))
                        Global.DrawString(bg.Graphics, Text, Font, ForeColor, new Rectangle(r2.X + 20, r2.Y + 157, r2.Width - 46, 32), StringAlignment.Center, StringAlignment.Center, true);

                    using (SolidBrush sb = new(Global.ControlColorLight))
                    {
                        // The text boxes sit in this panel's coordinates, so subtracting r1 maps
                        // them into the card. The fill is offset by 8 and the border by 9 with 2
                        // pixels more width, so the outline lies one pixel outside the fill.
                        if (p_TextEmail.Visible)
                            Global.FillRoundedRectangle(bg.Graphics, new RectangleF(p_TextEmail.Left - r1.X - 8, p_TextEmail.Top - r1.Y - 8, p_TextEmail.Width + 6, p_TextEmail.Height + 6), sb, 16);

                        if (p_TextComments.Visible)
                            Global.FillRoundedRectangle(bg.Graphics, new RectangleF(p_TextComments.Left - r1.X - 8, p_TextComments.Top - r1.Y - 8, p_TextComments.Width + 6, p_TextComments.Height + 6), sb, 16);
                    }

                    using (Pen pen = new(Global.DisabledColor))
                    {
                        if (p_TextEmail.Visible)
                            Global.DrawRoundedRectangle(bg.Graphics, new RectangleF(p_TextEmail.Left - r1.X - 9, p_TextEmail.Top - r1.Y - 9, p_TextEmail.Width + 8, p_TextEmail.Height + 8), pen, 16);

                        if (p_TextComments.Visible)
                            Global.DrawRoundedRectangle(bg.Graphics, new RectangleF(p_TextComments.Left - r1.X - 9, p_TextComments.Top - r1.Y - 9, p_TextComments.Width + 8, p_TextComments.Height + 8), pen, 16);
                    }

                    // Child offsets map each control's panel coordinates into the buffer, where
                    // the origin is r1.X + 5.
                    foreach (VirtualControl control in VirtualControls)
                        control.Draw(bg.Graphics, new Point(-r1.X + r2.X + offset.X, -r1.Y + r2.Y + offset.Y));

                    OnAfterDraw(e);

                    bg.Render(bg2);

                    Global.DrawImage(g, b, r3, Color.White, Alpha, r3.Width, r3.Height);
                }
            }
            catch (Win32Exception ex)
            {
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, nameof(Draw), false);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, nameof(Draw));
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                bool handled = false;

                switch (e.KeyChar)
                {
                    // Return takes the current comment text as the result whatever the submit
                    // button's state. The code then breaks, and because handled is still false it
                    // falls through to base.OnKeyPress.
                    case (char)Keys.Return:
                        Result = p_TextComments.Text;
                        Hide();
                        break;
                    // Escape clears the result and returns at once, so base.OnKeyPress is not
                    // called for this key.
                    case (char)Keys.Escape:
                        Result = String.Empty;
                        Hide();
                        return;
                }

                if (!handled)
                    base.OnKeyPress(e);
            }
            catch
            {

            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // A click outside the card area beeps, but it is still passed to the base handler.
            if (!GetBounds(new Point(0, 0)).Contains(e.Location))
                SystemSounds.Beep.Play();

            base.OnMouseClick(e);
        }

        /// <summary>
        /// Lays out the text boxes before they appear. Without email, the comment box moves up to
        /// the email box's top at 363 and grows to 120. Its bottom edge stays at 483 in both
        /// layouts.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            p_TextEmail.Visible = p_EmailVisible;

            if (p_EmailVisible)
                p_TextComments.SetBounds(275, 403, 447, 80, BoundsSpecified.All);
            else
                p_TextComments.SetBounds(275, 363, 447, 120, BoundsSpecified.All);

            p_TextComments.Visible = true;
            // Focusing the comment box lets typing go there straight away.
            p_TextComments.Focus();

            base.OnShown(e);
        }

        void p_ButtonClose_MouseClick(object sender, MouseEventArgs e)
        {
            Result = String.Empty;
            Hide();
        }
        void p_TextComments_TextChanged(object sender, EventArgs e)
        {
            // Submit stays disabled while the comment is empty or only whitespace.
            p_ButtonSubmit.Enabled = !String.IsNullOrWhiteSpace(p_TextComments.Text);
        }
        void p_ButtonSubmit_MouseClick(object sender, MouseEventArgs e)
        {
            Result = p_TextComments.Text;
            Hide();
        }
        void p_ButtonCancel_MouseClick(object sender, MouseEventArgs e)
        {
            Result = String.Empty;
            Hide();
        }

        /// <summary>
        /// Centres a fixed 500x455 card horizontally, with its top 120 pixels below the offset. For
        /// a Width of 1000 and offset (0,0) this gives X 250 and a rectangle spanning 250..750 by
        /// 120..575.
        /// </summary>
        public Rectangle GetBounds(Point offset)
        {
            return new Rectangle(offset.X + Width / 2 - 250, offset.Y + 120, 500, 455);
        }

        /// <summary>
        /// Undoes what Show did. Alpha goes back to 0.25 so the next animated show starts faded,
        /// auto-scroll is turned back on in the parent, and both snapshots are disposed, so Draw
        /// paints no background until Show runs again.
        /// </summary>
        public void Hide()
        {
            try
            {
                Alpha = 0.25f;
                Visible = false;
                p_TextEmail.Visible = false;
                p_TextComments.Visible = false;

                if (Parent != null)
                {
                    // The three parent checks are independent ifs, so a parent matching more than
                    // one type is restored by each branch.
                    if (Parent is VirtualUserControl vuc && vuc.Visible)
                    {
                        vuc.AutoScroll = true;
                        vuc.Invalidate();
                    }

                    if (Parent is VirtualPanel vp && vp.Visible && vp.Alpha > 0f)
                    {
                        vp.AutoScroll = true;
                        vp.Invalidate();
                    }

                    if (Parent is UI ui && ui.Visible)
                    {
                        ui.AutoScroll = true;
                        ui.Invalidate(false, true);
                    }
                }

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

                OnHidden(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, nameof(Hide));
            }
        }

        /// <summary>
        /// When a parent exists, Show captures it into the two bitmaps before the dialog becomes
        /// visible. It returns the comment text on submit and an empty string on cancel, close or
        /// Escape. After an exception it returns whatever p_Result holds at that point.
        /// </summary>
        public async Task<string> Show(bool animate, bool emailVisible, string email, string text, string title, IconTypes iconType = IconTypes.Information, string commentsText = "Comments", string submitText = "Submit", string cancelText = "Cancel")
        {
            try
            {
                Point offset = new(0, 0);
                // Starts from this panel's client size. Each matching parent branch below
                // overwrites r1 with the parent's bounds, so the last branch that matches decides
                // the snapshot size.
                Rectangle r1 = new(0, 0, ClientSize.Width, ClientSize.Height);

                if (Parent != null)
                {
                    if (Parent is VirtualUserControl vuc && vuc.Visible)
                    {
                        r1 = vuc.Bounds;
                        // Scrolling is reset to zero and disabled so that the snapshot, drawn at
                        // offset (0,0), matches what the user sees while the card is open. Hide
                        // turns auto-scroll back on.
                        vuc.HorizontalScroll.Value = 0;
                        vuc.VerticalScroll.Value = 0;
                        vuc.AutoScroll = false;
                        vuc.Invalidate();
                    }

                    if (Parent is VirtualPanel vp && vp.Visible && vp.Alpha > 0f)
                    {
                        r1 = vp.Bounds;
                        vp.HorizontalScroll.Value = 0;
                        vp.VerticalScroll.Value = 0;
                        vp.AutoScroll = false;
                        vp.Invalidate();
                    }

                    if (Parent is UI ui && ui.Visible)
                    {
                        r1 = ui.Bounds;
                        ui.HorizontalScroll.Value = 0;
                        ui.VerticalScroll.Value = 0;
                        ui.AutoScroll = false;
                        ui.UpdateBounds(true);
                        ui.Invalidate(false, true);
                    }

                    // Both bitmaps are allocated only when there is a parent; with no parent they
                    // stay null and the card is drawn without a backdrop.
                    p_BackgroundImage = new Bitmap(r1.Width, r1.Height);
                    p_BlurredImage = new Bitmap(r1.Width, r1.Height);

                    using (Graphics g = Graphics.FromImage(p_BackgroundImage))
                    {
                        Global.AdjustGraphicsParams(g);

                        if (Parent is VirtualUserControl vuc1 && vuc1.Visible)
                            vuc1.Draw(g, offset);

                        if (Parent is VirtualPanel vp1 && vp1.Visible && vp1.Alpha > 0f)
                            vp1.Draw(g, offset);

                        // Beyond the parent itself, only ID card and category panel children are
                        // painted into the snapshot; other child controls do not appear in it.
                        foreach (Control c in Parent.Controls)
                        {
                            if (c is VirtualIDCard vic)
                                vic.Draw(g, offset, true);

                            if (c is VirtualCategoryPanel vcp)
                            {
                                // This reuses r1 for the child's size. The snapshot bitmaps have
                                // already been sized, so this does not change them.
                                r1 = new Rectangle(0, 0, vcp.Bounds.Width, vcp.Bounds.Height);
                                Rectangle r2 = new(vcp.Bounds.X + offset.X, vcp.Bounds.Y + offset.Y, r1.Width, r1.Height);

                                using BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(g, r1);
                                using Bitmap b = new(r1.Width, r1.Height, bg.Graphics);
                                using Graphics bg2 = Graphics.FromImage(b);
                                Global.AdjustGraphicsParams(bg.Graphics);
                                // Each category panel is drawn in its own buffer at its own size,
                                // then placed at its bounds in the snapshot at full opacity.
                                vcp.Draw(bg.Graphics, new Point(offset.X, offset.Y), Alpha < 1f);

                                bg.Render(bg2);
                                Global.DrawImage(g, b, r2, Color.White, 1f, r1.Width, r1.Height);
                            }
                        }
                    }

                    // Blur by scaling: the snapshot is drawn into a bitmap one eighth the size and
                    // then stretched back over p_BlurredImage. For a 1600x900 parent this is
                    // 200x112, because integer division drops the remainder.
                    using (Bitmap b1 = new(p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8))
                    {
                        using (Graphics g1 = Graphics.FromImage(b1))
                        {
                            Global.AdjustGraphicsParams(g1);
                            Global.DrawImage(g1, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8), Color.White, 1f, p_BackgroundImage.Width, p_BackgroundImage.Height);
                        }
                        using (Graphics g2 = Graphics.FromImage(p_BlurredImage))
                        {
                            Global.AdjustGraphicsParams(g2);
                            g2.DrawImage(b1, 0, 0, p_BlurredImage.Width, p_BlurredImage.Height);
                        }
                    }
                }

                Text = text;
                p_EmailVisible = emailVisible;
                // Clearing the result here is what guarantees that the next Result assignment
                // passes the setter's check and signals.
                p_Result = String.Empty;
                p_Title = title;
                p_LabelComments.Text = commentsText;
                p_TextEmail.Text = email;
                p_ButtonSubmit.Text = submitText;
                p_ButtonCancel.Text = cancelText;

                // With animation the panel starts at Alpha 0.25 and TimerShow takes over. Without
                // animation it is shown at full opacity and OnShown is called directly, because
                // nothing else would lay out and reveal the text boxes.
                if (animate)
                    Alpha = 0.25f;
                else
                    Alpha = 1f;

                Visible = true;
                BringToFront();
                p_Icon.IconType = iconType;
                p_Icon.Visible = true;
                // The icon is positioned in panel coordinates; the buffered Draw maps them into
                // the card along with the other virtual controls.
                p_Icon.SetBounds(466, 180, 64, 64);

                if (animate)
                    TimerShow.Start();
                else
                {
                    Focused = true;
                    OnShown(EventArgs.Empty);
                }

                // Execution pauses here until some Result assignment sets g_DialogComplete. The
                // comment box is then cleared so the next show starts empty.
                string result = await GetResult();
                p_TextComments.Text = String.Empty;
                return result;
            }
            catch (Win32Exception ex)
            {
                Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, nameof(Show), false);
                return p_Result;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, nameof(Show));
                return p_Result;
            }
        }

        public void UpdateFonts()
        {
            try
            {
                // Every font is sized in pixels with character set 0 and uses the InterBold
                // family; the text boxes use the regular style.
                GraphicsUnit gu = GraphicsUnit.Pixel;
                byte gc = 0;

                p_Icon.Font = new Font(Global.InterBold, 15, FontStyle.Bold, gu, gc);
                p_LabelComments.Font = new Font(Global.InterBold, 14, FontStyle.Bold, gu, gc);
                p_TextEmail.Font = new Font(Global.InterBold, 15, FontStyle.Regular, gu, gc);
                p_TextComments.Font = new Font(Global.InterBold, 15, FontStyle.Regular, gu, gc);
                p_ButtonSubmit.Font = new Font(Global.InterBold, 16, FontStyle.Bold, gu, gc);
                p_ButtonCancel.Font = new Font(Global.InterBold, 16, FontStyle.Bold, gu, gc);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, nameof(UpdateFonts));
            }
        }

        // Wait asynchronously until the dialog is closed
        async Task<string> GetResult()
        {
            // Records when the wait starts and makes sure the current thread has a name, so the
            // setter's elapsed-time log line can name it.
            p_StartTime = DateTime.UtcNow;

            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = "SolnoTia";

            Global.LogEvent(GetType(), "Blocking " + System.Threading.Thread.CurrentThread.Name + " thread and awaiting user response...", false, false, false, nameof(GetResult), false);

            await g_DialogComplete!.WaitAsync();

            return p_Result;
        }
        #endregion

        #region Event Triggers
        protected virtual void OnResultChanged(EventArgs e)
        {
            ResultChanged?.Invoke(this, e);
        }

        protected virtual void OnTitleChanged(EventArgs e)
        {
            TitleChanged?.Invoke(this, e);
        }
        #endregion
    }
}
