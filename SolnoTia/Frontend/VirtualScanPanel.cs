/*
 * Shows an animated scan screen over its parent and reports progress through events. The owner
 * calls Show to lay out and fill the logo, scan button, progress bar, three label rows and cancel
 * link, and can optionally start the intro animation and the one-second timer. The scan button's
 * AnimationEnded handler moves the animation from intro to loop, and from the final green or
 * orange clip to ScanComplete. Stop ends the loop, and Hide, Escape or the Back button take the
 * panel away. The timer raises ElapsedTime, which writes the formatted time into the third value
 * label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RensaRix.Shared;
using SolnoTia.Backend;

#pragma warning disable CS1591

namespace SolnoTia.Frontend
{
  public class VirtualScanPanel : VirtualPanel
  {
    #region Private Variables

    /// <summary>
    /// Whole seconds counted by the progress timer, and shown through the ElapsedTime setter.
    /// </summary>
    private int p_ElapsedTime;

    private VirtualLabel p_LabelLogo;

    private VirtualButton p_ButtonBack;

    private VirtualScanButton p_ButtonScan;

    private VirtualProgressBar p_ProgressBar;

    private VirtualLabel p_LabelLeft1, p_LabelRight1;

    private VirtualLabel p_LabelLeft2, p_LabelRight2;

    private VirtualLabel p_LabelLeft3, p_LabelRight3;

    private VirtualHyperlink p_LinkCancel;

    /// <summary>
    /// WinForms timer with a 1000 ms interval, so each tick adds one second; only Show starts it
    /// and only Hide(_, true) stops it.
    /// </summary>
    private Timer p_TimerProgress;

    /// <summary>
    /// Shared hover tip; the back button places it, and clicks and mouse-leave hide it.
    /// </summary>
    private VirtualToolTip p_TipInfo;

    #endregion Private Variables

    #region Public Events

    /// <summary>
    /// Raised by the cancel link; the panel itself stops nothing, so the subscriber must end the
    /// scan.
    /// </summary>
    public event EventHandler CancelScan;

    public event EventHandler ElapsedTimeChanged;

    /// <summary>
    /// Relays each frame of the scan button's animation so the owner can repaint.
    /// </summary>
    public event EventHandler NewFrame;

    /// <summary>
    /// Raised when the green or orange closing animation finishes, after the label rows have been
    /// hidden.
    /// </summary>
    public event EventHandler ScanComplete;

    #endregion Public Events

    #region Public Properties

    /// <summary>
    /// Assigning an equal value does nothing, so no label update or event happens; a changed value
    /// rewrites LabelRight3 as a formatted TimeSpan and then raises ElapsedTimeChanged.
    /// </summary>
    public int ElapsedTime
    {
      get
      {
        return p_ElapsedTime;
      }
      set
      {
        if (!p_ElapsedTime.Equals(value))
        {
          p_ElapsedTime = value;

          p_LabelRight3.Text = Universal.ConvertTime(TimeSpan.FromSeconds(p_ElapsedTime), false, true);

          OnElapsedTimeChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// True from the end of the intro animation, which sets Loop, until Stop clears it; a panel
    /// that is shown without startAnimation never reports in progress.
    /// </summary>
    public bool InProgress
    {
      get
      {
        return p_ButtonScan.Loop;
      }
    }

    /// <summary>
    /// The six label properties expose the rows so the owner can update text while a scan runs;
    /// Left labels hold captions and Right labels hold values.
    /// </summary>
    public VirtualLabel LabelLeft1
    {
      get
      {
        return p_LabelLeft1;
      }
    }

    public VirtualLabel LabelRight1
    {
      get
      {
        return p_LabelRight1;
      }
    }

    public VirtualLabel LabelLeft2
    {
      get
      {
        return p_LabelLeft2;
      }
    }

    public VirtualLabel LabelRight2
    {
      get
      {
        return p_LabelRight2;
      }
    }

    public VirtualLabel LabelLeft3
    {
      get
      {
        return p_LabelLeft3;
      }
    }

    public VirtualLabel LabelRight3
    {
      get
      {
        return p_LabelRight3;
      }
    }

    public VirtualProgressBar ProgressBar
    {
      get
      {
        return p_ProgressBar;
      }
    }

    #endregion Public Properties

    #region Public Constructors

    public VirtualScanPanel()
    {
      try
      {
        #region Scan

        #region Panel

        Amount = 0.25F;

        p_ElapsedTime = 0;

        #region Logo

        p_LabelLogo = new VirtualLabel();
        p_LabelLogo.Image = Properties.Resources.Logo_Full;
        p_LabelLogo.ScaleImage = true;

        // Children are drawn in the order they were added to VirtualControls, so this order sets
        // which control paints over another.
        VirtualControls.Add(p_LabelLogo);

        #endregion Logo

        #region Back Button

        p_ButtonBack = new VirtualButton();
        p_ButtonBack.BackColor = Global.ControlColor;
        p_ButtonBack.ForeColor = Color.Black;
        p_ButtonBack.Image = Properties.Resources.LeftArrow;
        p_ButtonBack.MouseClick += p_ButtonBack_MouseClick;
        p_ButtonBack.MouseEnter += p_ButtonBack_MouseEnter;
        p_ButtonBack.MouseLeave += p_ButtonBack_MouseLeave;
        // Hidden until Show places it at the panel's top-right corner.
        p_ButtonBack.Visible = false;

        VirtualControls.Add(p_ButtonBack);

        #endregion Back Button

        #region Scan Button

        p_ButtonScan = new VirtualScanButton();
        p_ButtonScan.AnimationEnded += p_ButtonScan_AnimationEnded;
        p_ButtonScan.MouseClick += p_ButtonScan_MouseClick;
        p_ButtonScan.NewFrame += p_ButtonScan_NewFrame;

        VirtualControls.Add(p_ButtonScan);

        #endregion Scan Button

        #region Progress Bar

        p_ProgressBar = new VirtualProgressBar();
        p_ProgressBar.BackColor = Color.LightGray;
        p_ProgressBar.ForeColor = Global.LogoColor_Yellow;
        // The owner sets Value on a 0–100 scale, and Show resets it to 0.
        p_ProgressBar.Maximum = 100;

        VirtualControls.Add(p_ProgressBar);

        #endregion Progress Bar

        #region Labels

        p_LabelLeft1 = new VirtualLabel();
        // Far alignment right-justifies the captions against the gap in the middle, which puts
        // them next to the left-aligned values.
        p_LabelLeft1.Alignment = StringAlignment.Far;
        p_LabelLeft1.ForeColor = Global.LabelColor;

        VirtualControls.Add(p_LabelLeft1);

        p_LabelRight1 = new VirtualLabel();
        p_LabelRight1.ForeColor = Color.Black;

        VirtualControls.Add(p_LabelRight1);

        p_LabelLeft2 = new VirtualLabel();
        p_LabelLeft2.Alignment = StringAlignment.Far;
        p_LabelLeft2.ForeColor = Global.LabelColor;

        VirtualControls.Add(p_LabelLeft2);

        p_LabelRight2 = new VirtualLabel();
        p_LabelRight2.ForeColor = Color.Black;

        VirtualControls.Add(p_LabelRight2);

        p_LabelLeft3 = new VirtualLabel();
        p_LabelLeft3.Alignment = StringAlignment.Far;
        p_LabelLeft3.ForeColor = Global.LabelColor;

        VirtualControls.Add(p_LabelLeft3);

        p_LabelRight3 = new VirtualLabel();
        p_LabelRight3.ForeColor = Color.Black;

        VirtualControls.Add(p_LabelRight3);

        #endregion Labels

        #region Cancel Link

        p_LinkCancel = new VirtualHyperlink();
        p_LinkCancel.BackColor = Global.InfoColor;
        p_LinkCancel.ForeColor = Global.InfoTextColor;
        p_LinkCancel.MouseClick += p_LinkCancel_MouseClick;
        p_LinkCancel.Text = "Cancel";

        VirtualControls.Add(p_LinkCancel);

        #endregion Cancel Link

        #region Progress Timer

        // Created here but only started in Show when startTimer is true.
        p_TimerProgress = new Timer();
        p_TimerProgress.Interval = 1000;
        p_TimerProgress.Tick += p_TimerProgress_Tick;

        #endregion Progress Timer

        #region Info Tooltip

        p_TipInfo = new VirtualToolTip();
        p_TipInfo.ArrowStyle = ArrowStyles.Right;
        p_TipInfo.BackColor = Global.Lighten(Global.AntivirusColor, 10);
        p_TipInfo.BorderColor = Global.Darken(Global.AntivirusColor, 20);
        p_TipInfo.ForeColor = Color.Black;

        // Added last, so it paints over the controls added before it.
        VirtualControls.Add(p_TipInfo);

        #endregion Info Tooltip

        #endregion Panel

        #endregion Scan
      }
      catch
      {
      }
    }

    #endregion Public Constructors

    #region Event Handlers

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Paints a vertical gradient from white at the top to BackColor at the bottom, then the
    /// optional centred Text in a 350×100 box at y = 350, then every child control. Exceptions are
    /// logged rather than thrown, so a failed paint leaves the frame partly drawn.
    /// </summary>
    public override void Draw(Graphics g, Point offset, bool buffered)
    {
      try
      {
        VirtualDrawEventArgs e = new VirtualDrawEventArgs(g, offset, buffered);

        Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

        using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.White, BackColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
        {
          g.FillRectangle(b, rect);
        }

        // The BeforeDraw hook runs after the background fill, so subscribers draw over the
        // gradient but under the text and children.
        OnBeforeDraw(e);

        if (!string.IsNullOrEmpty(Text))
        {
          Global.DrawString(g, Text, Font, ForeColor, new Rectangle(Width / 2 - 175, 350, 350, 100), StringAlignment.Center, StringAlignment.Center);
        }

        foreach (VirtualControl a in VirtualControls)
        {
          a.Draw(g, offset);
        }

        OnAfterDraw(e);
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      try
      {
        bool isHandled = false;

        // Escape hides the panel but leaves the animation and timer running, like the Back button.
        if (e.KeyChar == (char)Keys.Escape)
        {
          Hide(false, false);

          return;
        }

        if (!isHandled)
        {
          base.OnKeyPress(e);
        }
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion Event Handlers

    #region // BACK BUTTON

    private void p_ButtonBack_MouseClick(object sender, MouseEventArgs e)
    {
      try
      {
        p_TipInfo.Visible = false;

        Invalidate();

        // Both flags false: the scan animation and elapsed timer keep going behind the hidden
        // panel, and Dock is kept.
        Hide(false, false);
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    private void p_ButtonBack_MouseEnter(object sender, MouseEventArgs e)
    {
      try
      {
        p_TipInfo.BringToFront();
        // The tip is 74 px wide and placed 84 px left of the button, which leaves a 10 px gap for
        // the right-pointing arrow; with the button at Width − 52 the tip starts at Width − 136.
        p_TipInfo.SetBounds(p_ButtonBack.Bounds.X - 84, 28, 74, 36);
        p_TipInfo.Text = "Back";
        // The user setting decides whether the tip appears, but it is still positioned and given
        // its text.
        p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;

        Invalidate();
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    private void p_ButtonBack_MouseLeave(object sender, MouseEventArgs e)
    {
      try
      {
        p_TipInfo.Visible = false;

        Invalidate();
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion // BACK BUTTON

    #region // SCAN BUTTON

    /// <summary>
    /// Drives the scan button's animation sequence: the intro hands off to the looping clip, and a
    /// closing clip ends the scan.
    /// </summary>
    private void p_ButtonScan_AnimationEnded(object sender, EventArgs e)
    {
      try
      {
        switch (p_ButtonScan.AnimationName)
        {
          #region Scan_Intro

          case "Scan_Intro":
            // Setting Loop before starting the loop clip is what makes InProgress report true.
            p_ButtonScan.Loop = true;

            // Frames 0 to 51 of the loop clip.
            p_ButtonScan.Animate("Scan_Loop", string.Empty, 0, 51);
            break;

          #endregion Scan_Intro

          #region Scan_Green/Orange

          case "Scan_Green":
          case "Scan_Orange":
            p_LabelLeft1.Visible = false;
            p_LabelRight1.Visible = false;

            p_LabelLeft2.Visible = false;
            p_LabelRight2.Visible = false;

            p_LabelLeft3.Visible = false;
            p_LabelRight3.Visible = false;

            Invalidate();

            // The labels are hidden first, so ScanComplete handlers see the rows already cleared
            // and can show their own result.
            OnScanComplete(EventArgs.Empty);
            break;

            #endregion Scan_Green/Orange
        }
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    private void p_ButtonScan_MouseClick(object sender, MouseEventArgs e)
    {
    }

    private void p_ButtonScan_NewFrame(object sender, EventArgs e)
    {
      try
      {
        OnNewFrame(e);
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion // SCAN BUTTON

    #region // STOP LINK

    private void p_LinkCancel_MouseClick(object sender, MouseEventArgs e)
    {
      try
      {
        // The tip is hidden before the event so a handler that hides or replaces the panel doesn't
        // leave it visible.
        p_TipInfo.Visible = false;

        Invalidate();

        OnCancelScan(EventArgs.Empty);
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion // STOP LINK

    #region // TIMER

    private void p_TimerProgress_Tick(object sender, EventArgs e)
    {
      try
      {
        ElapsedTime = ElapsedTime + 1;
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion // TIMER

    #region Public Methods

    /// <summary>
    /// stopAnimation halts the scan button on the intro clip and stopTimer halts the elapsed
    /// counter; only when both are true is Dock reset to None. The panel is then made invisible, a
    /// UI parent is invalidated so the area underneath repaints, and Hidden is raised.
    /// </summary>
    public void Hide(bool stopAnimation, bool stopTimer)
    {
      try
      {
        if (stopAnimation)
        {
          if (p_ButtonScan.IsAnimating)
            p_ButtonScan.Stop("Scan_Intro", string.Empty, 0, 58);
        }

        if (stopTimer)
        {
          if (p_TimerProgress.Enabled)
            p_TimerProgress.Stop();
        }

        // The non-short-circuit & makes no difference here, because both operands are plain bools.
        if (stopAnimation & stopTimer)
        {
          Dock = DockStyle.None;
        }

        Alpha = 0.25F;

        Visible = false;

        if (Parent != null)
        {
          UI a = Parent as UI;

          if (a != null)
          {
            a.Invalidate(false, true);
          }
        }

        OnHidden(EventArgs.Empty);
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    /// <summary>
    /// Resets the panel, sizes every child around the horizontal centre (Width / 2), and fills the
    /// three caption/value rows. It can also start the intro animation and the elapsed timer. It
    /// must be called after the panel has its final Width, because every bound is computed from it.
    /// </summary>
    public void Show(bool canCancel, bool startAnimation, bool startTimer, string left1, string right1, string left2, string right2, string left3, string right3)
    {
      try
      {
        Text = string.Empty;

        Alpha = 0.25F;

        // If a previous scan left a nonzero time, this zeroes it and raises ElapsedTimeChanged;
        // the label text it writes is then replaced by right3 below.
        ElapsedTime = 0;

        Visible = true;
        BringToFront();

        // The logo is drawn at two thirds of its resource size and centred: a 600 px wide logo
        // becomes 400 px wide at x = Width / 2 − 200.
        p_LabelLogo.SetBounds(Width / 2 - Properties.Resources.Logo_Full.Width / 3, 38, Convert.ToInt32(Properties.Resources.Logo_Full.Width / 1.5F), Convert.ToInt32(Properties.Resources.Logo_Full.Height / 1.5F));

        p_ButtonBack.Visible = true;
        p_ButtonBack.SetBounds(Width - 52, 28, 36, 36);

        p_ButtonScan.Visible = true;
        // 350×350 square centred horizontally; with Width = 1000 it spans x 325–675 and y 70–420.
        p_ButtonScan.SetBounds(Width / 2 - 175, 70, 350, 350);

        // Restores the yellow that Stop replaces with green, so a reused panel doesn't start in
        // the finished colour.
        p_ProgressBar.ForeColor = Global.LogoColor_Yellow;
        p_ProgressBar.Value = 0;
        p_ProgressBar.Visible = true;
        p_ProgressBar.SetBounds(Width / 2 - 250, 400, 500, 6);

        // Each row puts a 150 px caption ending 10 px left of centre and a 250 px value starting
        // 10 px right of centre; the rows are 30 px apart at y = 460, 490 and 520.
        p_LabelLeft1.SetBounds(Width / 2 - 160, 460, 150, 20);
        p_LabelLeft1.Text = left1;
        p_LabelLeft1.Visible = true;

        p_LabelRight1.SetBounds(Width / 2 + 10, 460, 250, 20);
        p_LabelRight1.Text = right1;
        p_LabelRight1.Visible = true;

        p_LabelLeft2.SetBounds(Width / 2 - 160, 490, 150, 20);
        p_LabelLeft2.Text = left2;
        p_LabelLeft2.Visible = true;

        p_LabelRight2.SetBounds(Width / 2 + 10, 490, 250, 20);
        p_LabelRight2.Text = right2;
        p_LabelRight2.Visible = true;

        p_LabelLeft3.SetBounds(Width / 2 - 160, 520, 150, 20);
        p_LabelLeft3.Text = left3;
        p_LabelLeft3.Visible = true;

        p_LabelRight3.SetBounds(Width / 2 + 10, 520, 250, 20);
        p_LabelRight3.Text = right3;
        p_LabelRight3.Visible = true;

        p_LinkCancel.Visible = canCancel;
        p_LinkCancel.SetBounds(Width / 2 - 30, 560, 60, 32);

        // ElapsedTime is already 0 at this point, so nothing is raised and the label keeps right3
        // until the first timer tick.
        ElapsedTime = 0;

        TimerShow.Start();

        if (startAnimation)
        {
          // Frames 0 to 58 of the intro clip; its end in p_ButtonScan_AnimationEnded starts the
          // loop.
          p_ButtonScan.Animate("Scan_Intro", string.Empty, 0, 58);
        }

        if (startTimer)
        {
          p_TimerProgress.Start();
        }
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    /// <summary>
    /// Ends a scan successfully: clearing Loop ends the loop, and the green clip (frames 0 to 43)
    /// plays once. Its AnimationEnded then hides the rows and raises ScanComplete. The elapsed
    /// timer is not stopped here.
    /// </summary>
    public void Stop()
    {
      try
      {
        p_ButtonScan.Loop = false;
        p_ButtonScan.Animate("Scan_Green", string.Empty, 0, 43);

        p_ProgressBar.ForeColor = Global.LogoColor_Green;

        Invalidate();
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    /// <summary>
    /// The labels, link and tip get no fonts in the constructor, so the owner must call this before
    /// their text is drawn. All sizes are in pixels, and the value labels are bold.
    /// </summary>
    public void UpdateFonts()
    {
      try
      {
        GraphicsUnit a = GraphicsUnit.Pixel;

        byte b = 0;

        p_TipInfo.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, a, b);

        p_LabelLeft1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, a, b);
        p_LabelRight1.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, a, b);

        p_LabelLeft2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, a, b);
        p_LabelRight2.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, a, b);

        p_LabelLeft3.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, a, b);
        p_LabelRight3.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, a, b);

        p_LinkCancel.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, a, b);
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// The raisers invoke their event only when it has subscribers, so a panel with no listeners
    /// never throws from these calls.
    /// </summary>
    protected virtual void OnCancelScan(EventArgs e)
    {
      if (CancelScan != null)
        CancelScan(this, e);
    }

    protected virtual void OnElapsedTimeChanged(EventArgs e)
    {
      if (ElapsedTimeChanged != null)
        ElapsedTimeChanged(this, e);
    }

    protected virtual void OnNewFrame(EventArgs e)
    {
      if (NewFrame != null)
        NewFrame(this, e);
    }

    protected virtual void OnScanComplete(EventArgs e)
    {
      if (ScanComplete != null)
        ScanComplete(this, e);
    }

    #endregion Protected Methods
  }
}
