/*
 * Draws a selectable option row in one of two looks: a radio-style circle with a check mark, or a
 * text row with a sliding switch image. It also animates the change between the two states. The
 * checked state and a frame number from 1 to 4 are linked: Checked sets the frame to 4 or 1, the
 * timer moves the frame one step at a time, and UpdateImages loads the matching SwitchBG resource
 * into SwitchBackground for Draw to paint. Toggle starts the timer, and the tick handler sets the
 * new Checked value only when the last frame is reached. Most setters raise their change event
 * only when the value actually differs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Painting happens in Draw, which receives a Graphics and an offset from its host. Mouse state
    /// (IsMouseDown, IsMouseOver) and Enabled come from the base class.
    /// </summary>
    public class VirtualOptionButton : VirtualControl
    {
        #region Fields (13) 

        bool p_Checked;
        /// <summary>
        /// Animation frame, moved between 1 (off) and 4 (on) by the timer and the toggle methods.
        /// Draw treats 3 and above as on, and UpdateImages uses it to pick the SwitchBG resource.
        /// </summary>
        int p_CurrentFrame;
        bool p_Default;
        string p_Description;
        Font p_DescriptionFont;
        bool p_DrawBackground;
        bool p_DrawToggle;
        bool p_DropShadow;
        StringAlignment p_ImageAlignment;
        Point p_Offset;
        /// <summary>
        /// Switch image for the current frame. UpdateImages replaces it on every frame change made
        /// through Checked, Toggle or the timer.
        /// </summary>
        Bitmap p_SwitchBackground;
        /// <summary>
        /// Drives the switch animation. A full change takes three frame steps, so at 25 ms per tick
        /// it lasts about 75 ms.
        /// </summary>
        Timer p_Timer;
        bool p_ToggleStyle;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the VirtualOptionButton class.
        /// </summary>
        public VirtualOptionButton()
            : base()
        {
            // Any exception during setup is swallowed, so fields after the failing line keep their
            // type defaults (false, 0 or null).
            try {
                p_Checked = false;
                p_CurrentFrame = 1;
                p_Default = false;
                p_Description = string.Empty;
                p_DescriptionFont = new Font(SystemFonts.MenuFont.FontFamily, 12);
                p_DrawBackground = false;
                p_DrawToggle = true;
                p_DropShadow = true;
                p_ImageAlignment = StringAlignment.Near;
                p_Offset = new Point();
                p_SwitchBackground = Properties.Resources.SwitchBG_1;
                p_Timer = new Timer();
                p_Timer.Interval = 25;
                p_Timer.Tick += p_Timer_Tick;
                p_ToggleStyle = false;
            }
            catch { }
        }

        #endregion Constructors 

        #region Events (13) 

        /// <summary>
        /// Event triggered when AnimationEnded
        /// </summary>
        public event EventHandler AnimationEnded; 
        /// <summary>
        /// Event triggered when CheckedChanged
        /// </summary>
        public event EventHandler CheckedChanged; 
        /// <summary>
        /// Event triggered when DefaultChanged
        /// </summary>
        public event EventHandler DefaultChanged; 
        /// <summary>
        /// Event triggered when DescriptionChanged
        /// </summary>
        public event EventHandler DescriptionChanged; 
        /// <summary>
        /// Event triggered when DescriptionFontChanged
        /// </summary>
        public event EventHandler DescriptionFontChanged; 
        /// <summary>
        /// Event triggered when DrawBackgroundChanged
        /// </summary>
        public event EventHandler DrawBackgroundChanged; 
        /// <summary>
        /// Event triggered when DrawToggleChanged
        /// </summary>
        public event EventHandler DrawToggleChanged; 
        /// <summary>
        /// Event triggered when DropShadowChanged
        /// </summary>
        public event EventHandler DropShadowChanged; 
        /// <summary>
        /// Event triggered when ImageAlignmentChanged
        /// </summary>
        public event EventHandler ImageAlignmentChanged; 
        /// <summary>
        /// Event triggered when NewFrame
        /// </summary>
        public event EventHandler NewFrame; 
        /// <summary>
        /// Event triggered when OffsetChanged
        /// </summary>
        public event EventHandler OffsetChanged; 
        /// <summary>
        /// Event triggered when SwitchBackgroundChanged
        /// </summary>
        public event EventHandler SwitchBackgroundChanged; 
        /// <summary>
        /// Event triggered when ToggleStyleChanged
        /// </summary>
        public event EventHandler ToggleStyleChanged; 

        #endregion Events 

        #region Properties (13) 

        /// <summary>
        /// Gets/Sets whether the object is checked or not.
        /// </summary>
        public bool Checked
        {
            get{
                return p_Checked;
            }
            set{
                // Only a real change updates the frame, image and event. The frame jumps straight
                // to the end state, so setting Checked directly skips the animation.
                if (!p_Checked.Equals(value))
                {
                    p_Checked = value;
                    if (p_Checked) {
                        CurrentFrame = 4;
                    }
                    else {
                        CurrentFrame = 1;
                    }
                    UpdateImages();
                    OnCheckedChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the current frame.
        /// </summary>
        public int CurrentFrame
        {
            get{
                return p_CurrentFrame;
            }
            // Settable only within the assembly. Each actual change raises NewFrame but does not
            // load the image, so the callers here follow it with UpdateImages.
            internal set{
                if (!p_CurrentFrame.Equals(value))
                {
                    p_CurrentFrame = value;
                    OnNewFrame(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets whether the object is default or not.
        /// </summary>
        public bool Default
        {
            get{
                return p_Default;
            }
            set{
                if (!p_Default.Equals(value))
                {
                    p_Default = value;
                    OnDefaultChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the description.
        /// </summary>
        public string Description
        {
            get{
                return p_Description;
            }
            set{
                // While the stored description is null or empty, every assignment goes through and
                // raises DescriptionChanged, even if the new value is the same. A non-empty
                // description set to null is also stored, because Equals(null) is false.
                if (string.IsNullOrEmpty(p_Description) || !p_Description.Equals(value))
                {
                    p_Description = value;
                    Invalidate();
                    OnDescriptionChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the description font.
        /// </summary>
        public Font DescriptionFont
        {
            get{
                return p_DescriptionFont;
            }
            set{
                // While no font is stored, any assignment is accepted and raises
                // DescriptionFontChanged.
                if (p_DescriptionFont == null || !p_DescriptionFont.Equals(value))
                {
                    p_DescriptionFont = value;
                    OnDescriptionFontChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets whether the object will draw its background or not.
        /// </summary>
        public bool DrawBackground
        {
            get{
                return p_DrawBackground;
            }
            set{
                if (!p_DrawBackground.Equals(value))
                {
                    p_DrawBackground = value;
                    OnDrawBackgroundChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets whether the object shall draw its toggle or not.
        /// </summary>
        public bool DrawToggle
        {
            get{
                return p_DrawToggle;
            }
            set{
                if (!p_DrawToggle.Equals(value))
                {
                    p_DrawToggle = value;
                    OnDrawToggleChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets whether the object shall draw its shadow or not.
        /// </summary>
        public bool DropShadow
        {
            get{
                return p_DropShadow;
            }
            set{
                if (!p_DropShadow.Equals(value))
                {
                    p_DropShadow = value;
                    OnDropShadowChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the image alignment of the object.
        /// </summary>
        public StringAlignment ImageAlignment
        {
            get{
                return p_ImageAlignment;
            }
            set{
                if (!p_ImageAlignment.Equals(value))
                {
                    p_ImageAlignment = value;
                    OnImageAlignmentChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the davantage point.
        /// </summary>
        public Point Offset
        {
            get{
                return p_Offset;
            }
            set{
                if (!p_Offset.Equals(value))
                {
                    p_Offset = value;
                    OnOffsetChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the switch background image.
        /// </summary>
        public Bitmap SwitchBackground
        {
            get{
                return p_SwitchBackground;
            }
            set{
                // A null current image always lets the new one in. Each accepted image also
                // triggers a repaint.
                if (p_SwitchBackground == null || !p_SwitchBackground.Equals(value))
                {
                    p_SwitchBackground = value;
                    Invalidate();
                    OnSwitchBackgroundChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the object's toggle style.
        /// </summary>
        public bool ToggleStyle
        {
            get{
                return p_ToggleStyle;
            }
            set{
                if (!p_ToggleStyle.Equals(value))
                {
                    p_ToggleStyle = value;
                    OnToggleStyleChanged(EventArgs.Empty);
                }
            }
        }

        #endregion Properties 

        #region Methods (19) 

        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="g">The Graphics object of the window this object will be drawn on.</param>
        /// <param name="offset">The davantage point of the object.</param>
        public override void Draw(Graphics g, Point offset)
        {
            // Any drawing error is logged rather than passed up to the caller's paint pass.
            try {
                if (Visible && !Bounds.IsEmpty) {
                    // Horizontal space reserved to the left of the text: 62 px for the radio
                    // circle in classic style, 18 px in toggle style.
                    int toggleWidth = 62;
                    float opacity = 1;
                    float radius = 28;
                    Color backColor = Color.Transparent;
                    Color backColorBorder = Color.Transparent;
                    Color backColorToggle = Color.Transparent;
                    Color foreColor = ForeColor;
                    Color foreColorDescription = Global.LabelColor;
                    // Default fill of the radio dot. Its alpha is computed by Universal.Percent
                    // from opacity divided by 1.25.
                    Color foreColorToggle = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity / 1.25f, 1, 255)), Global.EnabledColor);

                    // Bounds are relative to the host. Adding offset gives the on-screen rectangle
                    // used for all painting below.
                    Rectangle bounds = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
                    if (p_ToggleStyle) {
                        toggleWidth = 18;
                    }
                    // Rows shorter than 60 px get half the corner radius; for example, a 50 px row
                    // uses 14 instead of 28.
                    if (bounds.Height < 60) {
                        radius = 14;
                    }

                    // Without DrawBackground, backColor stays Color.Transparent (alpha 0). The
                    // background block below is then skipped unless a hover, press or checked
                    // state sets a color.
                    if (p_DrawBackground) {
                        backColor = Color.FromArgb(Convert.ToInt32((Universal.Percent(opacity, 1, 255))), BackColor);
                        backColorBorder = Color.FromArgb(Convert.ToInt32((Universal.Percent(opacity, 1, 255))), BackColor);
                        backColorToggle = Color.FromArgb(Convert.ToInt32((Universal.Percent(opacity, 1, 255))), Global.DisabledColor);
                        Color.FromArgb(Convert.ToInt32((Universal.Percent(opacity, 1, 255))), Global.ControlColor);
                    }

                    // States are tried in this order, so a disabled row never shows hover or press
                    // colors. The press and hover looks apply only to rows at most 80 px tall;
                    // taller rows fall through to the checked look.
                    if (!Enabled) {
                        opacity = 0.25f;
                        foreColor = DisabledColor;
                        foreColorDescription = DisabledColor;
                    }
                    else if (IsMouseDown && (bounds.Height <= 80)) {
                        opacity = 1;
                        backColor = Global.InfoColor;
                        backColorBorder = Global.Darken(Global.InfoColor, 5);
                        backColorToggle = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity / 1.25f, 1, 255)), Global.EnabledColor);
                        foreColorToggle = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity / 1.25f, 1, 255)), Global.EnabledColor);
                        Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1, 255)), Global.Darken(Global.ControlColor, 10));
                    }
                    else if (IsMouseOver && (bounds.Height <= 80)) {
                        opacity = 0.75f;
                        backColor = Global.InfoColor;
                        backColorBorder = Global.Darken(Global.InfoColor, 5);
                        backColorToggle = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1, 255)), Global.EnabledColor);
                        foreColorToggle = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1, 255)), Global.EnabledColor);
                        Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1, 255)), Global.ControlColor);
                    }
                    else if (p_Checked) {
                        // In toggle style a checked row gets no fill here; only its opacity
                        // changes, which dims the switch image drawn later. The mouse tests here
                        // are reached only for rows taller than 80 px, since shorter rows took the
                        // earlier branches.
                        if (p_ToggleStyle) {
                            if (IsMouseDown) {
                                opacity = 1;
                            }
                            else if (IsMouseOver) {
                                opacity = 0.75f;
                            }
                            else {
                                opacity = 0.66f;
                            }
                        }
                        else {
                            // A checked classic row gets a white rounded background, with the
                            // gradient running from white to white.
                            opacity = 0.75f;
                            backColor = Color.White;
                            backColorBorder = Color.White;
                        }
                    }

                    // The shadow and rounded background are drawn only when some state gave
                    // backColor a non-zero alpha.
                    if (backColor.A > 0) {
                        if (p_DropShadow) {
                            // The shadow extends 60 px beyond each side and 20 px above and below.
                            // For example, a 500 by 80 row gets a 620 by 120 shadow starting at
                            // (X-60, Y-20).
                            Global.DrawShadow(g, new RectangleF(bounds.X - 60, bounds.Y - 20, bounds.Width + 120, bounds.Height + 40), Color.FromArgb(10, Color.Black), 20);
                        }

                        // One pixel is taken off the width and height so the right and bottom
                        // edges of the shape stay inside bounds.
                        RectangleF background = new RectangleF(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);

                        if (p_ToggleStyle) {
                            using (SolidBrush backBrush = new SolidBrush(backColor)) {
                                Global.FillRoundedRectangle(g, background, backBrush, radius);
                            }
                        }
                        else {
                            // Classic style fills with a vertical gradient, from backColor at the
                            // top to backColorBorder at the bottom.
                            using (LinearGradientBrush backBrush = new LinearGradientBrush(background, backColor, backColorBorder, LinearGradientMode.Vertical)) {
                                Global.FillRoundedRectangle(g, background, backBrush, radius);
                            }
                        }
                    }

                    // The 26 px ring starts 18 px in, with its top 14 px above the vertical
                    // center. The 20 px dot is inset 3 px on each side (21 = 18 + 3, 11 = 14 - 3),
                    // so it sits inside the ring.
                    if (!p_ToggleStyle) {
                        using (Pen toggleOuterPen = new Pen(backColorToggle, 2)) {
                            g.DrawEllipse(toggleOuterPen, bounds.X + 18, bounds.Y + (bounds.Height / 2) - 14, 26, 26);
                        }

                        // The dot also appears on hover or press, not only when checked.
                        if (p_Checked || IsMouseDown || IsMouseOver) {
                            using (SolidBrush toggleInnerBrush = new SolidBrush(foreColorToggle)) {
                                g.FillEllipse(toggleInnerBrush, bounds.X + 21, bounds.Y + (bounds.Height / 2) - 11, 20, 20);
                            }
                        }

                        // The check image is centered vertically on the row and drawn at 24 px
                        // from the left, over the dot.
                        if (p_Checked) {
                            Global.DrawImage(g, Properties.Resources.Check, new Rectangle(bounds.X + 24, bounds.Y + (bounds.Height / 2) - (Properties.Resources.Check.Height / 2), Properties.Resources.Check.Width, Properties.Resources.Check.Height), Color.White, opacity, 0, 0);
                        }
                    }

                    if (!string.IsNullOrEmpty(this.Text)) {
                        if (p_ToggleStyle) {
                            // Toggle style puts the label in a fixed 26 px band starting 15 px
                            // from the top, leaving the band at 41 px for the description.
                            Global.DrawString(g, this.Text, this.Font, foreColor, new Rectangle(bounds.X + p_Offset.X + toggleWidth, bounds.Y + p_Offset.Y + 15, bounds.Width - toggleWidth, 26), this.Alignment);
                        }
                        else if (p_Checked) {
                            Global.DrawString(g, this.Text, this.Font, foreColor, new Rectangle(bounds.X + p_Offset.X + toggleWidth, bounds.Y + p_Offset.Y, bounds.Width - toggleWidth, bounds.Height - 1), this.Alignment);
                        }
                        else {
                            // Unchecked classic rows draw the label in DescriptionFont rather than
                            // Font, so the label's font changes with the checked state.
                            Global.DrawString(g, this.Text, p_DescriptionFont, foreColor, new Rectangle(bounds.X + p_Offset.X + toggleWidth, bounds.Y + p_Offset.Y, bounds.Width - toggleWidth, bounds.Height - 1), this.Alignment);
                        }

                        // The badge sits just after the label text, at the text start plus the
                        // measured text width. For example, bounds.X 0 in toggle style with 200 px
                        // of text gives 0 + 18 + 10 + 200 = 228.
                        if (p_Default || UnderDevelopment) {
                            int bonusX = bounds.X + toggleWidth + 10;
                            // Measurement is limited to the row width minus 120 px, and only the
                            // width of the result is used for placement.
                            Size nextSize = Global.MeasureString(g, this.Text, this.Font, new Size(bounds.Width - 120, bounds.Height), StringAlignment.Center, StringAlignment.Center, true, false, false);
                            int bonusSize = nextSize.Width;
                            int nextX = bonusX + bonusSize;
                            int nextY = bounds.Y + 14;

                            // Unchecked classic rows re-measure with DescriptionFont to match the
                            // font the label was drawn with. All classic rows set the badge 3 px
                            // lower than toggle rows.
                            if (!p_ToggleStyle) {
                                if (!p_Checked) {
                                    bonusX = bounds.X + toggleWidth + 10;
                                    nextSize = Global.MeasureString(g, this.Text, p_DescriptionFont, new Size(bounds.Width - 120, bounds.Height), StringAlignment.Center, StringAlignment.Center, true, false, false);
                                    bonusSize = nextSize.Width;
                                    nextX = bonusX + bonusSize;
                                }

                                nextY = bounds.Y + 17;
                            }

                            // Default takes precedence over UnderDevelopment when both are set.
                            // The two badges are 120 and 148 px wide.
                            if (p_Default) {
                                using (SolidBrush defaultBrush = new SolidBrush(Global.AntivirusColor)) {
                                    Global.FillRoundedRectangle(g, new RectangleF(nextX, nextY, 120, 26), defaultBrush, radius);
                                }

                                Global.DrawString(g, "Recommended", p_DescriptionFont, Global.AntivirusTextColor, new Rectangle(nextX, nextY, 120, 26), StringAlignment.Center);
                            }
                            else if (UnderDevelopment) {
                                using (SolidBrush specialBrush = new SolidBrush(Global.ControlColorLight)) {
                                    Global.FillRoundedRectangle(g, new RectangleF(nextX, nextY, 148, 26), specialBrush, radius);
                                }

                                Global.DrawString(g, "Under Development", p_DescriptionFont, foreColorDescription, new Rectangle(nextX, nextY, 148, 26), StringAlignment.Center);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(p_Description)) {
                        Global.DrawString(g, p_Description, p_DescriptionFont, foreColorDescription, new Rectangle(bounds.X + toggleWidth, bounds.Y + 41, bounds.Width - toggleWidth, 26), this.Alignment);
                    }

                    // The switch is drawn only in toggle style, at a fixed 440 px from the left
                    // and at half the size of the SwitchBG_4 resource. Frames 3 and 4 are tinted
                    // with the enabled color and frames 1 and 2 with the disabled color, so the
                    // tint flips halfway through the animation.
                    if (p_DrawToggle && p_ToggleStyle) {
                        if(p_CurrentFrame >= 3) {
                            Global.DrawImage(g, p_SwitchBackground, new Rectangle(bounds.X + 440, bounds.Y + 26, Properties.Resources.SwitchBG_4.Width / 2, Properties.Resources.SwitchBG_4.Height / 2), Global.EnabledColor, opacity, 0, 0);
                        }
                        else {
                            Global.DrawImage(g, p_SwitchBackground, new Rectangle(bounds.X + 440, bounds.Y + 26, Properties.Resources.SwitchBG_4.Width / 2, Properties.Resources.SwitchBG_4.Height / 2), Global.DisabledColor, opacity, 0, 0);
                        }
                    }

                    // ScaleImage stretches the image over the whole row. Otherwise the image is
                    // centered vertically and placed by ImageAlignment, using Padding.Left for
                    // Near and Padding.Right for Far.
                    if (this.Image != null) {
                        if (ScaleImage) {
                            g.DrawImage(this.Image, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                        }
                        else if (p_ImageAlignment == StringAlignment.Near) {
                            g.DrawImage(this.Image, bounds.X + this.Padding.Left, bounds.Y + (bounds.Height / 2) - (this.Image.Height / 2), this.Image.Width, this.Image.Height);
                        }
                        else if (p_ImageAlignment == StringAlignment.Center) {
                            g.DrawImage(this.Image, bounds.X + (bounds.Width / 2) - (this.Image.Width / 2), bounds.Y + (bounds.Height / 2) - (this.Image.Height / 2), this.Image.Width, this.Image.Height);
                        }
                        else if (p_ImageAlignment == StringAlignment.Far) {
                            g.DrawImage(this.Image, bounds.X + bounds.Width - this.Image.Width - this.Padding.Right, bounds.Y + (bounds.Height / 2) - (this.Image.Height / 2), this.Image.Width, this.Image.Height);
                        }
                    }
                }
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }
        /// <summary>
        /// Determines if the mouse is in the object.
        /// </summary>
        /// <param name="e">The mouse event.</param>
        public override bool HitTest(MouseEventArgs e)
        {
            // The hit area uses a fixed width of 504 px from Bounds.X instead of Bounds.Width, so
            // its size does not depend on the row width. The mouse point is compared with Bounds
            // without any offset.
            Rectangle hitTestArea = new Rectangle(Bounds.X, Bounds.Y, 504, Bounds.Height);

            return hitTestArea.Contains(new Point(e.X, e.Y));
        }
        /// <summary>
        /// Handles the animation Tick event.
        /// </summary>
        private void p_Timer_Tick(object sender, EventArgs e)
        {
            try {
                // While Checked is true the frame counts down toward 1; otherwise it counts up
                // toward 4. Each step reloads the switch image. For example, starting from 4 the
                // ticks give 3, 2 and 1, and the third tick ends the animation.
                if (p_Checked) {
                    CurrentFrame--;
                    UpdateImages();
                    if (p_CurrentFrame <= 1) {
                        p_Timer.Stop();
                        // Checked is changed only at the last frame. Its setter finds the frame
                        // already at 1, so NewFrame is not raised again, but it reloads the image
                        // and raises CheckedChanged before AnimationEnded.
                        Checked = false;
                        OnAnimationEnded(EventArgs.Empty);
                    }
                }
                else {
                    CurrentFrame++;
                    UpdateImages();
                    if (p_CurrentFrame >= 4) {
                        p_Timer.Stop();
                        Checked = true;
                        OnAnimationEnded(EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_Timer_Tick");
            }
        }
        /// <summary>
        /// Toggles the object.
        /// </summary>
        public void Toggle()
        {
            // Snaps the frame to the end that matches the current state, so a toggle started
            // mid-animation begins again from that full state. The timer then moves toward the
            // opposite state and flips Checked when it arrives.
            try {
                if (p_Checked) {
                    CurrentFrame = 4;
                }
                else {
                    CurrentFrame = 1;
                }
                UpdateImages();
                p_Timer.Start();
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Toggle");
            }
        }
        /// <summary>
        /// Toggles the object.
        /// </summary>
        public void Toggle(bool check)
        {
            // The argument is the target state. The control is first forced to the opposite state,
            // raising CheckedChanged if that is a change. The timer then animates to the target
            // and raises CheckedChanged again on arrival.
            try {
                if (check) {
                    Checked = false;
                    // Needed when Checked is already false, because the setter then does nothing
                    // and a frame left from an interrupted animation would remain.
                    CurrentFrame = 1;
                }
                else {
                    Checked = true;
                    CurrentFrame = 4;
                }
                UpdateImages();
                p_Timer.Start();
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Toggle");
            }
        }
        /// <summary>
        /// Updates the object's images.
        /// </summary>
        void UpdateImages()
        {
            try {
                // Loads the resource named SwitchBG_ followed by the frame number; for example,
                // frame 3 loads SwitchBG_3. A name with no matching resource yields null, which
                // leaves SwitchBackground null.
                SwitchBackground = (Bitmap)Properties.Resources.ResourceManager.GetObject(string.Format("SwitchBG_{0}", p_CurrentFrame), Properties.Resources.Culture);
                Invalidate();
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "UpdateImages");
            }
        }

        /// <summary>
        /// Raises the AnimationEnded event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnAnimationEnded(EventArgs e) 
        {
            // Raised by the timer after Checked has been updated, so handlers see the final state.
            if (AnimationEnded != null) {
                AnimationEnded(this, e);
            }
        }

        /// <summary>
        /// Raises the CheckedChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnCheckedChanged(EventArgs e) 
        {
            // Raised after the frame and switch image have already been updated.
            if (CheckedChanged != null) {
                CheckedChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DefaultChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnDefaultChanged(EventArgs e) 
        {
            if (DefaultChanged != null) {
                DefaultChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DescriptionChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnDescriptionChanged(EventArgs e) 
        {
            if (DescriptionChanged != null) {
                DescriptionChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DescriptionFontChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnDescriptionFontChanged(EventArgs e) 
        {
            if (DescriptionFontChanged != null) {
                DescriptionFontChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DrawBackgroundChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnDrawBackgroundChanged(EventArgs e) 
        {
            if (DrawBackgroundChanged != null) {
                DrawBackgroundChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DropShadowChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnDropShadowChanged(EventArgs e) 
        {
            if (DropShadowChanged != null) {
                DropShadowChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DrawToggleChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnDrawToggleChanged(EventArgs e) 
        {
            if (DrawToggleChanged != null) {
                DrawToggleChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the ImageAlignmentChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnImageAlignmentChanged(EventArgs e) 
        {
            if (ImageAlignmentChanged != null) {
                ImageAlignmentChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the NewFrame event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnNewFrame(EventArgs e) 
        {
            // Raised from the CurrentFrame setter on each actual frame change, before UpdateImages
            // loads the new image. Handlers therefore still see the previous SwitchBackground.
            if (NewFrame != null) {
                NewFrame(this, e);
            }
        }

        /// <summary>
        /// Raises the OffsetChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnOffsetChanged(EventArgs e) 
        {
            if (OffsetChanged != null) {
                OffsetChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the SwitchBackgroundChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnSwitchBackgroundChanged(EventArgs e) 
        {
            if (SwitchBackgroundChanged != null) {
                SwitchBackgroundChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the ToggleStyleChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnToggleStyleChanged(EventArgs e) 
        {
            if (ToggleStyleChanged != null) {
                ToggleStyleChanged(this, e);
            }
        }
        #endregion Methods 
    }
}
