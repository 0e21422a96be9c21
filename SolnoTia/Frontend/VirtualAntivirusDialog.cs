/*
 * Shows a modal threat alert as a card drawn over a blurred snapshot of its parent, and returns
 * the user's choice to an awaiting caller. Show loads the alert into the card and freezes the
 * parent's scrolling. It then paints the parent into a bitmap, builds a blurred copy, makes the
 * panel visible and awaits the static event in GetResult. The click and key handlers store a code
 * in Result and call Hide, which restores the parent's scrolling and frees both bitmaps; Show
 * returns whatever p_Result holds once the event is set. Draw dims the backdrop, then composes the
 * card interior, its text and its child controls in an offscreen buffer before blending that in at
 * Alpha.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SolnoTia.Frontend
{
    public class VirtualAntivirusDialog : VirtualPanel
    {
        /// <summary>
        /// Static, so every instance of the dialog awaits this same event in GetResult.
        /// </summary>
        private static readonly RensaRix.Shared.AsyncAutoResetEvent g_DialogComplete = new RensaRix.Shared.AsyncAutoResetEvent();

        /// <summary>
        /// Alert last passed to Show; while it is set, Draw writes its FileOrURL and Description
        /// under the title.
        /// </summary>
        private VirtualAlert p_Alert;
        private VirtualButton p_ButtonBack;
        private VirtualButton p_ButtonClose;
        private VirtualIcon p_Icon;

        private VirtualAntivirusButton p_ButtonAutomatic;
        private VirtualAntivirusButton p_ButtonManual;
        private VirtualAntivirusButton p_ButtonIgnore;
        private VirtualLabel p_LabelManualTitle;
        private VirtualLabel p_LabelManualDescription;
        private VirtualLabel p_LabelSolution;
        private VirtualHyperlink p_LinkContact;

        /// <summary>
        /// Snapshot of the parent, taken in Show and drawn unblurred behind the dialog; it is null
        /// while hidden or when the dialog had no parent.
        /// </summary>
        private Bitmap p_BackgroundImage;
        /// <summary>
        /// Copy of the snapshot blurred by a one-eighth downscale in Show and used as the card's
        /// frosted background; Hide disposes it along with the snapshot.
        /// </summary>
        private Bitmap p_BlurredImage;

        /// <summary>
        /// Choice code: -1 while pending, 1 for the automatic fix (button or Return), 2 for Close
        /// or Ignore, and 0 for Escape.
        /// </summary>
        private int p_Result;

        public event EventHandler ResultChanged;

        public VirtualAlert Alert
        {
            get
            {
                return p_Alert;
            }
        }

        public int Result
        {
            get
            {
                return p_Result;
            }
            // Only a real change raises ResultChanged; Show writes p_Result directly when it
            // resets to -1, so that reset raises nothing.
            internal set
            {
                if (!p_Result.Equals(value))
                {
                    p_Result = value;
                    OnResultChanged(EventArgs.Empty);
                }
            }
        }

        public VirtualAntivirusDialog()
        {
            try
            {
                Amount = 0.25f;

                p_Alert = null;

                p_ButtonBack = new VirtualButton();
                p_ButtonBack.BackColor = SolnoTia.Backend.Global.ControlColorLight;
                p_ButtonBack.ForeColor = Color.Black;
                p_ButtonBack.Image = Properties.Resources.LeftArrow;
                p_ButtonBack.MouseClick += p_ButtonBack_MouseClick;
                // Back and Close share the top row at y 50, Back on the left and hidden until the
                // manual instructions are open.
                p_ButtonBack.SetBounds(282, 50, 32, 32);
                p_ButtonBack.Visible = false;
                VirtualControls.Add(p_ButtonBack);

                p_ButtonClose = new VirtualButton();
                p_ButtonClose.BackColor = SolnoTia.Backend.Global.ControlColorLight;
                p_ButtonClose.ForeColor = Color.Black;
                p_ButtonClose.Image = Properties.Resources.Close;
                p_ButtonClose.MouseClick += p_ButtonClose_MouseClick;
                p_ButtonClose.SetBounds(690, 50, 32, 32);
                VirtualControls.Add(p_ButtonClose);

                // The icon starts as an exclamation; Show replaces it according to the alert's
                // severity.
                p_Icon = new VirtualIcon(SolnoTia.Backend.IconTypes.Exclamation);
                p_Icon.SetBounds(472, 70, 72, 72);
                VirtualControls.Add(p_Icon);

                // The three choice buttons stack at y 270, 374 and 478, each 100 px tall with a 4
                // px gap. Default is set only on this button, and Return also yields its code, 1.
                p_ButtonAutomatic = new VirtualAntivirusButton();
                p_ButtonAutomatic.BackColor = SolnoTia.Backend.Global.Darken(SolnoTia.Backend.Global.ControlColorLight, 8);
                p_ButtonAutomatic.Default = true;
                p_ButtonAutomatic.Description = "We will automatically remove this threat from your computer through our software.";
                p_ButtonAutomatic.DrawBackground = true;
                p_ButtonAutomatic.ForeColor = Color.Black;
                p_ButtonAutomatic.MouseClick += p_Button1_MouseClick;
                p_ButtonAutomatic.SetBounds(282, 270, 433, 100);
                p_ButtonAutomatic.Text = "Automatic fix";
                p_ButtonAutomatic.Visible = true;
                VirtualControls.Add(p_ButtonAutomatic);

                p_ButtonManual = new VirtualAntivirusButton();
                p_ButtonManual.BackColor = SolnoTia.Backend.Global.Darken(SolnoTia.Backend.Global.ControlColorLight, 8);
                p_ButtonManual.Description = "We have some instructions to help delete a file from your computer manually.";
                p_ButtonManual.DrawBackground = true;
                p_ButtonManual.ForeColor = Color.Black;
                p_ButtonManual.MouseClick += p_Button2_MouseClick;
                p_ButtonManual.SetBounds(282, 374, 433, 100);
                p_ButtonManual.Text = "Manual fix";
                p_ButtonManual.Visible = true;
                VirtualControls.Add(p_ButtonManual);

                p_ButtonIgnore = new VirtualAntivirusButton();
                p_ButtonIgnore.BackColor = SolnoTia.Backend.Global.Darken(SolnoTia.Backend.Global.ControlColorLight, 8);
                p_ButtonIgnore.Description = "This file will remain unchanged on your computer" + Environment.NewLine + "(Not recommended).";
                p_ButtonIgnore.DrawBackground = true;
                p_ButtonIgnore.ForeColor = Color.Black;
                p_ButtonIgnore.MouseClick += p_Button3_MouseClick;
                p_ButtonIgnore.SetBounds(282, 478, 433, 100);
                p_ButtonIgnore.Text = "Ignore this file";
                p_ButtonIgnore.Visible = true;
                VirtualControls.Add(p_ButtonIgnore);

                // The manual title and description occupy the same area as the choice buttons and
                // are made visible only in place of them.
                p_LabelManualTitle = new VirtualLabel();
                p_LabelManualTitle.Alignment = StringAlignment.Near;
                p_LabelManualTitle.ForeColor = Color.Black;
                p_LabelManualTitle.SetBounds(282, 280, 433, 32);
                p_LabelManualTitle.Text = "How to remove this threat manually?";
                p_LabelManualTitle.Visible = false;
                VirtualControls.Add(p_LabelManualTitle);

                p_LabelManualDescription = new VirtualLabel();
                p_LabelManualDescription.Alignment = StringAlignment.Near;
                p_LabelManualDescription.ForeColor = SolnoTia.Backend.Global.LabelColor;
                p_LabelManualDescription.SetBounds(282, 330, 433, 200);
                p_LabelManualDescription.SingleLine = false;
                p_LabelManualDescription.Text = "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book." + Environment.NewLine + Environment.NewLine + "It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software.";
                p_LabelManualDescription.Visible = false;
                VirtualControls.Add(p_LabelManualDescription);

                p_LabelSolution = new VirtualLabel();
                // Far alignment pushes this text against its right edge at x 512, where the
                // contact link begins, so the two read as one line.
                p_LabelSolution.Alignment = StringAlignment.Far;
                p_LabelSolution.ForeColor = SolnoTia.Backend.Global.LabelColor;
                p_LabelSolution.SetBounds(282, 604, 230, 32);
                p_LabelSolution.Text = "Didn't find a solution?";
                VirtualControls.Add(p_LabelSolution);

                p_LinkContact = new VirtualHyperlink();
                p_LinkContact.BackColor = Color.White;
                p_LinkContact.MouseClick += p_LinkContact_MouseClick;
                p_LinkContact.Text = "Contact us";
                p_LinkContact.SetBounds(512, 604, 90, 32);
                VirtualControls.Add(p_LinkContact);

                p_BackgroundImage = null;
                p_BlurredImage = null;

                p_Result = -1;
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only forwards to the base; the snapshot bitmaps are released by Hide, not here.
            base.Dispose(disposing);
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Alpha.Equals(0.00f) || Bounds.IsEmpty)
                {
                    // Don't draw anything.

                    return;
                }

                var bounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

                SolnoTia.Backend.Global.AdjustGraphicsParams(g);

                // The snapshot is drawn at its own size from the origin, covering the parent area
                // captured in Show.
                if (p_BackgroundImage != null)
                {
                    SolnoTia.Backend.Global.DrawImage(g, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width, p_BackgroundImage.Height), Color.White, Alpha, p_BackgroundImage.Width, p_BackgroundImage.Height);
                }

                // Shifting the offset by -Bounds places the card in this panel's own coordinates;
                // the buffered flag is true only while the dialog is partly transparent.
                Draw(g, new Point(-Bounds.X + offset.X, -Bounds.Y + offset.Y), Alpha < 1.00f);
            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        public override void Draw(Graphics g, Point offset, bool buffered)
        {
            try
            {
                // This first instance is replaced with one built on the buffer's Graphics before
                // any handler sees it.
                var e = new VirtualDrawEventArgs(g, offset, buffered);

                // The card comes from GetBounds: 500 × 640 and centred. testBounds2 is the card
                // shrunk by 5 px on each side and is where the offscreen result lands. testBounds
                // starts 5 px left of and above the buffer origin, so its gradient covers the
                // whole buffer.
                var bounds = GetBounds(offset);
                var testBounds = new Rectangle(-5, -5, bounds.Width + 5, bounds.Height + 5);
                var testBounds2 = new Rectangle(bounds.X + 5, bounds.Y + 5, bounds.Width - 10, bounds.Height - 10);

                const float radius = 28.00f;
                const float shadow = 20.00f;

                // Dims the whole panel with gray whose alpha scales with Alpha: at 0.25 it is 50
                // of 255, and at 1 it is 200.
                using (var brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(200.00f * Alpha), Color.Gray)))
                {
                    g.FillRectangle(brush, 0, 0, Width, Height);
                }

                // The shadow rectangle is 6 px narrower on each side and shifted 20 px down, so
                // most of it shows below the card's bottom edge.
                SolnoTia.Backend.Global.DrawShadow(g, new RectangleF(bounds.X + 6, bounds.Y + 20, bounds.Width - 12, bounds.Height - 3), Color.Black, shadow);

                // The blurred snapshot fills the rounded card, then a gradient at alpha 240, from
                // white to BackColor, is laid over it so only a trace of the blur shows through.
                if (p_BlurredImage != null)
                {
                    using (var brush = new TextureBrush(p_BlurredImage))
                    {
                        SolnoTia.Backend.Global.FillRoundedRectangle(g, bounds, brush, radius);
                    }
                }

                using (var brush = new LinearGradientBrush(bounds, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                {
                    SolnoTia.Backend.Global.FillRoundedRectangle(g, bounds, brush, radius);
                }

                // The card interior is composed offscreen. The buffer covers testBounds2's size
                // from its own origin and is rendered into bitmap, which is then blended onto g
                // with Alpha.
                using (var bufferedGraphics = BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, testBounds2.Width, testBounds2.Height)))
                using (var bitmap = new Bitmap(testBounds2.Width, testBounds2.Height, bufferedGraphics.Graphics))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    // From here on, OnBeforeDraw and OnAfterDraw receive the buffer's Graphics,
                    // not g, so anything they paint goes through the same blend.
                    e = new VirtualDrawEventArgs(bufferedGraphics.Graphics, offset, buffered);

                    SolnoTia.Backend.Global.AdjustGraphicsParams(bufferedGraphics.Graphics);

                    if (p_BlurredImage != null)
                    {
                        // The blurred image and gradient are repeated inside the buffer so the
                        // card's interior has the same frosted fill as its rounded background.
                        SolnoTia.Backend.Global.DrawImage(bufferedGraphics.Graphics, p_BlurredImage, new Rectangle(-bounds.X + testBounds.X + offset.X, -bounds.Y + testBounds.Y + offset.Y, p_BlurredImage.Width, p_BlurredImage.Height), Color.White, Alpha, p_BlurredImage.Width, p_BlurredImage.Height);
                    }

                    using (var brush = new LinearGradientBrush(testBounds, Color.FromArgb(240, Color.White), Color.FromArgb(240, BackColor), LinearGradientMode.Vertical))
                    {
                        bufferedGraphics.Graphics.FillRectangle(brush, testBounds);
                    }

                    OnBeforeDraw(e);

                    if (!string.IsNullOrEmpty(Text))
                    {
                        // The title band starts 120 px below testBounds' top and is 50 px tall,
                        // trimmed 20 px on the left and 21 px on the right.
                        SolnoTia.Backend.Global.DrawString(bufferedGraphics.Graphics, Text, Font, ForeColor, new Rectangle(testBounds.X + 20, testBounds.Y + 120, testBounds.Width - 41, 50), StringAlignment.Center, StringAlignment.Center, true, true, false);
                    }

                    if (p_Alert != null)
                    {
                        // The file or URL and the description follow in 24 px rows at 170 and 194,
                        // using p_LabelSolution's font, so they change with it in UpdateFonts.
                        SolnoTia.Backend.Global.DrawString(bufferedGraphics.Graphics, p_Alert.FileOrURL, p_LabelSolution.Font, SolnoTia.Backend.Global.LabelColor, new Rectangle(testBounds.X + 20, testBounds.Y + 170, testBounds.Width - 41, 24), StringAlignment.Center, StringAlignment.Center, true, true, false);
                        SolnoTia.Backend.Global.DrawString(bufferedGraphics.Graphics, p_Alert.Description, p_LabelSolution.Font, SolnoTia.Backend.Global.LabelColor, new Rectangle(testBounds.X + 20, testBounds.Y + 194, testBounds.Width - 41, 24), StringAlignment.Center, StringAlignment.Center, true, true, false);
                    }

                    foreach (VirtualControl control in VirtualControls)
                    {
                        // The offset -bounds.X + testBounds.X + offset.X equals offset.X minus
                        // testBounds2.X. Children are therefore drawn relative to the buffer,
                        // whose origin is testBounds2's top-left.
                        control.Draw(bufferedGraphics.Graphics, new Point(-bounds.X + testBounds.X + offset.X, -bounds.Y + testBounds.Y + offset.Y));
                    }

                    OnAfterDraw(e);

                    // Rendering into bitmap first lets the whole interior be blended at Alpha in a
                    // single DrawImage call.
                    bufferedGraphics.Render(graphics);
                    SolnoTia.Backend.Global.DrawImage(g, bitmap, testBounds2, Color.White, Alpha, testBounds2.Width, testBounds2.Height);
                }
            }
            catch (Win32Exception ex)
            {
                // Win32 failures are logged by message only, with different logging flags from
                // other exceptions.
                SolnoTia.Backend.Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, "Draw", false);
            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                bool handled = false;

                // KeyChar is cast straight to Keys: a carriage return is 13, the value of
                // Keys.Return, and escape is 27, the value of Keys.Escape.
                var key = (Keys)e.KeyChar;

                switch (key)
                {
                    case Keys.Return:
                        {
                            // Return takes the automatic fix and still reaches base.OnKeyPress
                            // through break; Escape returns early and skips the base handler.
                            Result = 1;
                            Hide();

                            break;
                        }
                    case Keys.Escape:
                        {
                            Result = 0;
                            Hide();

                            return;
                        }
                }

                if (!handled)
                {
                    base.OnKeyPress(e);
                }
            }
            catch
            {
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // A click outside the 500 × 640 card beeps, but it is still passed to the base
            // handler.
            if (!GetBounds(new Point(0, 0)).Contains(e.Location))
            {
                SystemSounds.Beep.Play();
            }

            base.OnMouseClick(e);
        }

        private void p_ButtonBack_MouseClick(object sender, MouseEventArgs e)
        {
            // Returns to the choice view, the same reset that Show applies.
            p_ButtonBack.Visible = false;
            p_ButtonAutomatic.Visible = true;
            p_ButtonManual.Visible = true;
            p_ButtonIgnore.Visible = true;
            p_LabelManualTitle.Visible = false;
            p_LabelManualDescription.Visible = false;
        }

        private void p_ButtonClose_MouseClick(object sender, MouseEventArgs e)
        {
            // Close records the same code as Ignore, 2.
            Result = 2;
            Hide();
        }

        private void p_Button1_MouseClick(object sender, MouseEventArgs e)
        {
            // The automatic fix records 1, the same code as Return.
            Result = 1;
            Hide();
        }

        private void p_Button2_MouseClick(object sender, MouseEventArgs e)
        {
            // Manual fix only swaps in the instructions view; it sets no Result and does not hide
            // the dialog.
            p_ButtonBack.Visible = true;
            p_ButtonAutomatic.Visible = false;
            p_ButtonManual.Visible = false;
            p_ButtonIgnore.Visible = false;
            p_LabelManualTitle.Visible = true;
            p_LabelManualDescription.Visible = true;
        }

        private void p_Button3_MouseClick(object sender, MouseEventArgs e)
        {
            Result = 2;
            Hide();
        }

        private void p_LinkContact_MouseClick(object sender, MouseEventArgs e)
        {
        }

        public Rectangle GetBounds(Point offset)
        {
            // The card is 500 × 640, 20 px below the top and centred horizontally: with Width 1000
            // and a zero offset it spans x 250 to 750.
            return new Rectangle(offset.X + (Width / 2 - 250), offset.Y + 20, 500, 640);
        }

        public void Hide()
        {
            try
            {
                // Alpha goes back to 0.25, the value Show also starts from, before the panel is
                // hidden.
                Alpha = 0.25f;
                Visible = false;

                // Handle: parent

                if (Parent != null)
                {
                    // Each parent kind gets its scrolling back, undoing what Show turned off; a
                    // VirtualPanel parent counts only while it is visible and not fully
                    // transparent.
                    if ((Parent as VirtualUserControl) is VirtualUserControl virtualUserControl && virtualUserControl.Visible)
                    {
                        virtualUserControl.AutoScroll = true;
                        virtualUserControl.Invalidate();
                    }

                    if ((Parent as VirtualPanel) is VirtualPanel virtualPanel && virtualPanel.Visible && virtualPanel.Alpha > 0.00f)
                    {
                        virtualPanel.AutoScroll = true;
                        virtualPanel.Invalidate();
                    }

                    if ((Parent as UI) is UI ui && ui.Visible)
                    {
                        ui.AutoScroll = true;
                        ui.Invalidate(false, true);
                    }
                }

                // Both snapshot bitmaps are released here, so each Show captures fresh ones.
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

                // Callers set Result before calling Hide; Hide itself leaves p_Result unchanged.
                OnHidden(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), ex, false, true, true, "Hide");
            }
        }

        public async Task<int> Show(VirtualAlert alert)
        {
            int result = 0;

            try
            {
                var offset = new Point(0, 0);
                var parentBounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

                // A null alert throws on the next line; the general catch logs it and Show returns
                // 0.
                p_Alert = alert;

                // Low maps to the exclamation icon, High to the error icon and any other severity
                // to the antivirus icon.
                switch (p_Alert.Severity)
                {
                    case SolnoTia.Backend.AlertSeverity.Low:
                        {
                            p_Icon.IconType = SolnoTia.Backend.IconTypes.Exclamation;

                            break;
                        }
                    case SolnoTia.Backend.AlertSeverity.High:
                        {
                            p_Icon.IconType = SolnoTia.Backend.IconTypes.Error;

                            break;
                        }
                    default:
                        {
                            p_Icon.IconType = SolnoTia.Backend.IconTypes.Antivirus;

                            break;
                        }
                }

                Text = p_Alert.Title;

                // Reset directly, bypassing the Result setter, so a previous dialog's code is not
                // returned and ResultChanged is not raised.
                p_Result = -1;

                // The dialog always reopens on the choice view, even if the last one closed while
                // the instructions were shown.
                p_ButtonBack.Visible = false;
                p_ButtonAutomatic.Visible = true;
                p_ButtonManual.Visible = true;
                p_ButtonIgnore.Visible = true;
                p_LabelManualTitle.Visible = false;
                p_LabelManualDescription.Visible = false;

                // Handle: parent

                if (Parent != null)
                {
                    // Each matching parent is scrolled to 0,0 and has AutoScroll turned off, so
                    // the snapshot starts at its origin; Hide turns AutoScroll back on. When more
                    // than one check matches, the last one decides parentBounds.
                    if ((Parent as VirtualUserControl) is VirtualUserControl virtualUserControl && virtualUserControl.Visible)
                    {
                        parentBounds = virtualUserControl.Bounds;

                        virtualUserControl.HorizontalScroll.Value = 0;
                        virtualUserControl.VerticalScroll.Value = 0;
                        virtualUserControl.AutoScroll = false;
                        virtualUserControl.Invalidate();
                    }

                    if ((Parent as VirtualPanel) is VirtualPanel virtualPanel && virtualPanel.Visible && virtualPanel.Alpha > 0.00f)
                    {
                        parentBounds = virtualPanel.Bounds;

                        virtualPanel.HorizontalScroll.Value = 0;
                        virtualPanel.VerticalScroll.Value = 0;
                        virtualPanel.AutoScroll = false;
                        virtualPanel.Invalidate();
                    }

                    if ((Parent as UI) is UI ui && ui.Visible)
                    {
                        parentBounds = ui.Bounds;

                        ui.HorizontalScroll.Value = 0;
                        ui.VerticalScroll.Value = 0;
                        ui.AutoScroll = false;
                        ui.UpdateBounds(true);
                        ui.Invalidate(false, true);
                    }

                    // Both bitmaps take the parent's size; a zero width or height makes the Bitmap
                    // constructor throw, which the general catch logs before Show returns 0.
                    p_BackgroundImage = new Bitmap(parentBounds.Width, parentBounds.Height);
                    p_BlurredImage = new Bitmap(parentBounds.Width, parentBounds.Height);

                    using (var graphics = Graphics.FromImage(p_BackgroundImage))
                    {
                        SolnoTia.Backend.Global.AdjustGraphicsParams(graphics);

                        // The parent paints itself first, then its children of two kinds are drawn
                        // on top at the same offset; other child controls do not appear in the
                        // snapshot.
                        if ((Parent as VirtualUserControl) is VirtualUserControl virtualUserControl2 && virtualUserControl2.Visible)
                        {
                            virtualUserControl2.Draw(graphics, offset);
                        }

                        if ((Parent as VirtualPanel) is VirtualPanel virtualPanel2 && virtualPanel2.Visible && virtualPanel2.Alpha > 0.00f)
                        {
                            virtualPanel2.Draw(graphics, offset);
                        }

                        foreach (Control child in Parent.Controls)
                        {
                            if (child is VirtualIDCard virtualIDCard)
                            {
                                virtualIDCard.Draw(graphics, offset, true);
                            }
                            else if (child is VirtualCategoryPanel virtualCategoryPanel)
                            {
                                // Each category panel is drawn into its own buffer sized to the
                                // panel, then placed at its Bounds in the snapshot at full
                                // opacity.
                                parentBounds = new Rectangle(0, 0, virtualCategoryPanel.Bounds.Width, virtualCategoryPanel.Bounds.Height);

                                var bounds = new Rectangle(virtualCategoryPanel.Bounds.X + offset.X, virtualCategoryPanel.Bounds.Y + offset.Y, parentBounds.Width, parentBounds.Height);

                                using (var bufferedGraphics = BufferedGraphicsManager.Current.Allocate(graphics, parentBounds))
                                using (var bitmap = new Bitmap(parentBounds.Width, parentBounds.Height, bufferedGraphics.Graphics))
                                using (var graphics2 = Graphics.FromImage(bitmap))
                                {
                                    SolnoTia.Backend.Global.AdjustGraphicsParams(bufferedGraphics.Graphics);

                                    // Passes Alpha < 1 as the buffered flag, based on this
                                    // dialog's Alpha, just as Draw does.
                                    virtualCategoryPanel.Draw(bufferedGraphics.Graphics, new Point(offset.X, offset.Y), Alpha < 1.00f);

                                    bufferedGraphics.Render(graphics2);
                                    SolnoTia.Backend.Global.DrawImage(graphics, bitmap, bounds, Color.White, 1.00f, parentBounds.Width, parentBounds.Height);
                                }
                            }
                        }
                    }

                    // Blurs by resampling: the snapshot is shrunk to one eighth in each dimension
                    // and stretched back over p_BlurredImage. A 1200 × 800 parent becomes 150 ×
                    // 100, so each small pixel spreads over an 8 × 8 block. Integer division gives
                    // a zero size for a parent under 8 px wide or tall, which throws and is
                    // caught.
                    using (var bitmap = new Bitmap(p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8))
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            SolnoTia.Backend.Global.AdjustGraphicsParams(graphics);
                            SolnoTia.Backend.Global.DrawImage(graphics, p_BackgroundImage, new Rectangle(0, 0, p_BackgroundImage.Width / 8, p_BackgroundImage.Height / 8), Color.White, 1.00f, p_BackgroundImage.Width, p_BackgroundImage.Height);
                        }

                        using (var graphics2 = Graphics.FromImage(p_BlurredImage))
                        {
                            SolnoTia.Backend.Global.AdjustGraphicsParams(graphics2);
                            graphics2.DrawImage(bitmap, 0, 0, p_BlurredImage.Width, p_BlurredImage.Height);
                        }
                    }
                }

                // Starts from quarter opacity; Hide sets the same value.
                Alpha = 0.25f;

                Visible = true;
                // Raises the panel above its siblings before the wait begins.
                BringToFront();

                TimerShow.Start();

                // Suspends here until GetResult's event is set; the returned code is whatever the
                // handlers last stored.
                result = await GetResult();
            }
            catch (Win32Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), "Win32 exception: " + ex.Message, false, false, false, "Show", false);
            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), ex, false, true, true, "Show");
            }

            // 0 comes back both for Escape and when anything above throws.
            return result;
        }

        public void UpdateFonts()
        {
            try
            {
                // Each call builds new Font objects in pixel units from the InterBold family: 22
                // px for the icon, 16 px bold for titles and 14 px regular for descriptions and
                // the footer.
                var unit = GraphicsUnit.Pixel;
                byte charSet = 0;

                p_Icon.Font = new Font(SolnoTia.Backend.Global.InterBold, 22.00f, FontStyle.Bold, unit, charSet);
                p_ButtonAutomatic.Font = new Font(SolnoTia.Backend.Global.InterBold, 16.00f, FontStyle.Bold, unit, charSet);
                p_ButtonAutomatic.DescriptionFont = new Font(SolnoTia.Backend.Global.InterBold, 14.00f, FontStyle.Regular, unit, charSet);
                p_ButtonManual.Font = new Font(SolnoTia.Backend.Global.InterBold, 16.00f, FontStyle.Bold, unit, charSet);
                p_ButtonManual.DescriptionFont = new Font(SolnoTia.Backend.Global.InterBold, 14.00f, FontStyle.Regular, unit, charSet);
                p_ButtonIgnore.Font = new Font(SolnoTia.Backend.Global.InterBold, 16.00f, FontStyle.Bold, unit, charSet);
                p_ButtonIgnore.DescriptionFont = new Font(SolnoTia.Backend.Global.InterBold, 14.00f, FontStyle.Regular, unit, charSet);
                p_LabelManualTitle.Font = new Font(SolnoTia.Backend.Global.InterBold, 16.00f, FontStyle.Bold, unit, charSet);
                p_LabelManualDescription.Font = new Font(SolnoTia.Backend.Global.InterBold, 14.00f, FontStyle.Regular, unit, charSet);
                p_LabelSolution.Font = new Font(SolnoTia.Backend.Global.InterBold, 14.00f, FontStyle.Regular, unit, charSet);
                p_LinkContact.Font = new Font(SolnoTia.Backend.Global.InterBold, 14.00f, FontStyle.Regular, unit, charSet);
            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(GetType(), ex, false, true, true, "UpdateFonts");
            }
        }

        private async Task<int> GetResult()
        {
            // A thread's name can be set only once, so one is assigned only when the thread has
            // none.
            if (System.Threading.Thread.CurrentThread.Name == null)
            {
                System.Threading.Thread.CurrentThread.Name = "SolnoTia";
            }

            SolnoTia.Backend.Global.LogEvent(GetType(), "Blocking " + System.Threading.Thread.CurrentThread.Name + " thread and awaiting user response...", false, false, false, "GetResult", false);
            // p_Result is read only after this event is set, so the value returned is the last one
            // a handler stored.
            await g_DialogComplete.WaitAsync();

            return p_Result;
        }

        protected virtual void OnResultChanged(EventArgs e)
        {
            ResultChanged?.Invoke(this, e);
        }
    }
}
