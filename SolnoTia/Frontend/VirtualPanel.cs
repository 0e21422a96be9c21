using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Container that paints its parent's content beneath itself and can fade in and out by drawing
    /// through an alpha-blended bitmap.
    /// </summary>
    public class VirtualPanel : VirtualUserControl
    {
        #region Fields (4) 

        /// <summary>
        /// Opacity from 0, where nothing is drawn, to 1, where the panel is drawn directly without
        /// buffering.
        /// </summary>
        float p_Alpha;
        /// <summary>
        /// Alpha step per timer tick. With 0.1 every 10 ms, a fade from 0.1 to 1 takes about nine
        /// ticks, roughly 90 ms.
        /// </summary>
        float p_Amount;
        Timer p_TimerHide;
        Timer p_TimerShow;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the VirtualPanel class.
        /// </summary>
        public VirtualPanel()
        {
            try {
                this.DoubleBuffered = true;
                this.TabStop = true;
                p_Alpha = 1;
                p_Amount = 0.1f;
                p_TimerHide = new Timer();
                p_TimerHide.Interval = 10;
                p_TimerHide.Tick += p_TimerHide_Tick;
                p_TimerShow = new Timer();
                p_TimerShow.Interval = 10;
                p_TimerShow.Tick += p_TimerShow_Tick;
            }
            catch { }
        }
        #endregion Constructors 

        #region Events (6) 

        /// <summary>
        /// Event triggered when AfterDraw
        /// </summary> 
        public event VirtualDrawEventHandler AfterDraw; 
        /// <summary>
        /// Event triggered when AlphaChanged
        /// </summary>
        public event EventHandler AlphaChanged; 
        /// <summary>
        /// Event triggered when AmountChanged
        /// </summary>
        public event EventHandler AmountChanged; 
        /// <summary>
        /// Event triggered when BeforeDraw
        /// </summary> 
        public event VirtualDrawEventHandler BeforeDraw; 
        /// <summary>
        /// Event triggered when Hidden
        /// </summary>
        public event EventHandler Hidden; 
        /// <summary>
        /// Event triggered when Shown
        /// </summary>
        public event EventHandler Shown; 

        #endregion Events 

        #region Properties (4) 

        /// <summary>
        /// Gets/Sets the object's transparency value.
        /// </summary>
        public float Alpha
        {
            get{
                return p_Alpha;
            }
            set{
                if (!p_Alpha.Equals(value))
                {
                    // Clamping happens after the change test, so setting 1.5 while at 1 still
                    // raises AlphaChanged and leaves the value at 1.
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (value > 1)
                    {
                        value = 1;
                    }
                    p_Alpha = value;
                    OnAlphaChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets/Sets the object's transparency increment value.
        /// </summary>
        public float Amount
        {
            get{
                return p_Amount;
            }
            set{
                if (!p_Amount.Equals(value))
                {
                    if (value < 0)
                    {
                        value = 0;
                    }
                    if (value > 1)
                    {
                        value = 1;
                    }
                    p_Amount = value;
                    OnAmountChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets the hide animation Timer.
        /// </summary>
        public Timer TimerHide
        {
            get{
                return p_TimerHide;
            }
        }
        /// <summary>
        /// Gets the show animation Timer.
        /// </summary>
        public Timer TimerShow
        {
            get{
                return p_TimerShow;
            }
        }

        #endregion Properties 

        #region Methods (14) 

        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="g">The Graphics object of the window this object will be drawn on.</param>
        /// <param name="offset">The davantage point of the object.</param>
        public override void Draw(Graphics g, Point offset)
        {
            try {
                // A fully transparent panel paints nothing, not even the parent content beneath
                // it.
                if (this.Visible && !p_Alpha.Equals(0) && !this.Bounds.IsEmpty) {
                    // Covers the client area from the origin; the buffer and the bitmap are both
                    // this size.
                    Rectangle controlBounds = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);
                    Global.AdjustGraphicsParams(g);
                    // The parent and any sibling ID cards are painted first so the panel has its
                    // backdrop. In the partial-alpha path they are painted again into the buffer,
                    // so the blended bitmap carries the same backdrop.
                    if (this.Parent != null) {
                        VirtualUserControl panel = this.Parent as VirtualUserControl;
                        if (panel != null && panel.Visible) {
                            panel.Draw(g, offset);
                        }
                        VirtualPanel vPanel = this.Parent as VirtualPanel;
                        if (vPanel != null && vPanel.Visible && vPanel.Alpha > 0) {
                            vPanel.Draw(g, offset);
                        }
                        foreach (Control control in this.Parent.Controls) {
                            VirtualIDCard card = control as VirtualIDCard;
                            if (card != null) {
                                card.Draw(g, offset, true);
                            }
                        }
                    }
                    // Below full opacity, the parent, the cards and the panel are composed in an
                    // offscreen buffer and copied into a bitmap. That bitmap is drawn over the
                    // backdrop with the panel's Alpha, which produces the fade.
                    if (p_Alpha < 1) {
                        using (BufferedGraphics graphicsBuffer = BufferedGraphicsManager.Current.Allocate(g, controlBounds)) {
                            using (Bitmap bitmapBuffer = new Bitmap(controlBounds.Width, controlBounds.Height, graphicsBuffer.Graphics)) {
                                using (Graphics targetG = Graphics.FromImage(bitmapBuffer)) {
                                    Global.AdjustGraphicsParams(graphicsBuffer.Graphics);
                                    if (this.Parent != null) {
                                        VirtualUserControl panel = this.Parent as VirtualUserControl;
                                        if (panel != null && panel.Visible) {
                                            panel.Draw(graphicsBuffer.Graphics, offset);
                                        }
                                        VirtualPanel vPanel = this.Parent as VirtualPanel;
                                        if (vPanel != null && vPanel.Visible && vPanel.Alpha > 0) {
                                            vPanel.Draw(graphicsBuffer.Graphics, offset);
                                        }
                                        foreach (Control control in this.Parent.Controls) {
                                            VirtualIDCard card = control as VirtualIDCard;
                                            if (card != null) {
                                                card.Draw(graphicsBuffer.Graphics, offset, true);
                                            }
                                        }
                                    }
                                    Draw(graphicsBuffer.Graphics, offset, true);
                                    graphicsBuffer.Render(targetG);
                                    Global.DrawImage(g, bitmapBuffer, controlBounds, Color.White, p_Alpha, controlBounds.Width, controlBounds.Height);
                                }
                            }
                        }
                    }
                    else {
                        Draw(g, offset, false);
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex) {
                Global.LogEvent(this.GetType(), "Win32 exception: " + ex.Message, false, false, false, "Draw", false);
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }
        /// <summary>
        /// Handles the hide Timer's tick event.
        /// </summary>
        private void p_TimerHide_Tick(object sender, EventArgs e)
        {
            try {
                // Hiding stops once Alpha is at or below 0.1 rather than 0. This matches the 0.1
                // used by Hide and Show(true), so a later animated show starts from the same
                // level.
                if (Alpha > 0.1f) {
                    Alpha -= p_Amount;
                }
                else {
                    p_TimerHide.Stop();
                    this.Visible = false;
                    OnHidden(EventArgs.Empty);
                }
                Invalidate();
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_TimerHide_Tick");
            }
        }
        /// <summary>
        /// Handles the show Timer's tick event.
        /// </summary>
        private void p_TimerShow_Tick(object sender, EventArgs e)
        {
            try {
                // Showing stops on the tick after Alpha is clamped to 1. Only then does the panel
                // take focus and raise Shown.
                if (Alpha < 1) {
                    Alpha += p_Amount;
                }
                else {
                    p_TimerShow.Stop();
                    Focused = true;
                    OnShown(EventArgs.Empty);
                }
                Invalidate();
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_TimerShow_Tick");
            }
        }
        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="g">The Graphics object of the window this object will be drawn on.</param>
        /// <param name="offset">The davantage point of the object.</param>
        /// <param name="buffered">Whether this object is drawing into a buffer or not.</param>
        public virtual void Draw(Graphics g, Point offset, bool buffered)
        {
            try {
                VirtualDrawEventArgs e = new VirtualDrawEventArgs(g, offset, buffered);
                VirtualUserControl panel = this.Parent as VirtualUserControl;
                Color foreColor = this.ForeColor;
                if (!this.Enabled) {
                    foreColor = Global.DisabledColor;
                }
                // Paint order is clear, gradient, BeforeDraw, title text, child controls,
                // AfterDraw, so event handlers can paint under or over the children.
                g.Clear(this.BackColor);
                if (panel != null) {
                    // The gradient spans the parent's height and is shifted by its scroll
                    // position, so it stays fixed to the parent while content scrolls.
                    Rectangle bounds = new Rectangle(offset.X, offset.Y - panel.AutoScrollPosition.Y, this.Width, panel.Height);
                    using (LinearGradientBrush bounceBrush = new LinearGradientBrush(bounds, Color.White, this.Parent.BackColor, LinearGradientMode.Vertical)) {
                        g.FillRectangle(bounceBrush, bounds);
                    }
                }
                OnBeforeDraw(e);
                if (!string.IsNullOrEmpty(Text)) {
                    Global.DrawString(g, Text, this.Font, foreColor, new Rectangle(offset.X + 24, offset.Y, 200, 90), StringAlignment.Near);
                }
                foreach (VirtualControl control in VirtualControls) {
                    control.Draw(g, offset);
                }
                OnAfterDraw(e);
            }
            catch (Exception ex) {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }
        /// <summary>
        /// Hides the object.
        /// </summary>
        public void Hide()
        {
            Alpha = 0.1f;
            this.Visible = false;
            OnHidden(EventArgs.Empty);
        }
        /// <summary>
        /// Hides the object.
        /// </summary>
        /// <param name="animate">Whether the hide shall be animated.</param>
        public void Hide(bool animate)
        {
            // Unlike Hide(), the non-animated path here raises no Hidden event. The animated path
            // raises it from the timer when the fade ends.
            p_TimerShow.Stop();
            if (animate) {
                p_TimerHide.Start();
            }
            else {
                Alpha = 0.1f;
                this.Visible = false;
            }
        }
        /// <summary>
        /// Shows the object.
        /// </summary>
        public void Show()
        {
            Alpha = 1;
            this.Visible = true;
            this.BringToFront();
            OnShown(EventArgs.Empty);
        }
        /// <summary>
        /// Shows the object.
        /// </summary>
        /// <param name="animate">Whether the show shall be animated.</param>
        public void Show(bool animate)
        {
            // Animated shows start at 0.1. Visible and BringToFront come before the timer starts,
            // so every fade step is painted on top. Focus and Shown wait for the fade to finish.
            p_TimerHide.Stop();
            if (animate) {
                Alpha = 0.1f;
            }
            else {
                Alpha = 1;
            }
            this.Visible = true;
            this.BringToFront();
            if (animate) {
                p_TimerShow.Start();
            }
            else {
                Focused = true;
                OnShown(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the AfterDraw event
        /// </summary>
        /// <param name="e">A VirtualDrawEventArgs that contains the event data.</param>
        protected virtual void OnAfterDraw(VirtualDrawEventArgs e) 
        {
            if (AfterDraw != null) {
                AfterDraw(this, e);
            }
        }

        /// <summary>
        /// Raises the AlphaChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnAlphaChanged(EventArgs e) 
        {
            if (AlphaChanged != null) {
                AlphaChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the AmountChanged event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnAmountChanged(EventArgs e) 
        {
            if (AmountChanged != null) {
                AmountChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the BeforeDraw event
        /// </summary>
        /// <param name="e">A VirtualDrawEventArgs that contains the event data.</param>
        protected virtual void OnBeforeDraw(VirtualDrawEventArgs e) 
        {
            if (BeforeDraw != null) {
                BeforeDraw(this, e);
            }
        }

        /// <summary>
        /// Raises the Hidden event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnHidden(EventArgs e) 
        {
            if (Hidden != null) {
                Hidden(this, e);
            }
        }

        /// <summary>
        /// Raises the Shown event
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected virtual void OnShown(EventArgs e) 
        {
            if (Shown != null) {
                Shown(this, e);
            }
        }
        #endregion Methods 
    }
}
