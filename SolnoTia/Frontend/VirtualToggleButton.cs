/*
 * Draws an on/off switch as one of four background bitmaps, SwitchBG_1 (off) to SwitchBG_4 (on).
 * Toggle starts a 25 ms timer that steps CurrentFrame one frame per tick toward the other end and
 * loads the matching bitmap. At the last frame the timer sets Checked, which raises CheckedChanged
 * and then AnimationEnded. Setting Checked directly stops any animation and jumps to the end
 * frame.
 */
using System;
using System.Drawing;

using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
  public class VirtualToggleButton : VirtualControl
  {
    #region Public Constructors

    public VirtualToggleButton()
    {
      try
      {
        p_Checked = false;

        // Frame 1 with the SwitchBG_1 bitmap below matches the unchecked start state.
        p_CurrentFrame = 1;

        p_SwitchBackground = Properties.Resources.SwitchBG_1;

        p_Timer = new System.Windows.Forms.Timer();
        // 25 ms per tick; going from frame 1 to 4 takes three ticks, about 75 ms.
        p_Timer.Interval = 25;
        p_Timer.Tick += p_Timer_Tick;
      }
      catch
      {
      }
    }

    #endregion Public Constructors

    #region Public Events

    public event EventHandler AnimationEnded;

    public event EventHandler CheckedChanged;

    public event EventHandler NewFrame;

    public event EventHandler SwitchBackgroundChanged;

    #endregion Public Events

    #region Private Variables

    private bool p_Checked;

    private int p_CurrentFrame;

    private Bitmap p_SwitchBackground;

    private System.Windows.Forms.Timer p_Timer;

    #endregion Private Variables

    #region Public Properties

    /// <summary>
    /// The setter always stops the timer, even when the value is unchanged, so assigning Checked
    /// cancels a running animation. A real change snaps the frame to 4 (on) or 1 (off), loads that
    /// bitmap and raises CheckedChanged.
    /// </summary>
    public bool Checked
    {
      get
      {
        return p_Checked;
      }
      set
      {
        p_Timer.Stop();

        if (!p_Checked.Equals(value))
        {
          p_Checked = value;

          if (p_Checked)
            CurrentFrame = 4;
          else
            CurrentFrame = 1;

          UpdateImages();

          OnCheckedChanged(EventArgs.Empty);
        }
      }
    }

    public int CurrentFrame
    {
      get
      {
        return p_CurrentFrame;
      }
      // Settable only within the assembly; NewFrame fires only when the number actually changes.
      internal set
      {
        if (!p_CurrentFrame.Equals(value))
        {
          p_CurrentFrame = value;

          OnNewFrame(EventArgs.Empty);
        }
      }
    }

    public Bitmap SwitchBackground
    {
      get
      {
        return p_SwitchBackground;
      }
      set
      {
        // A null current bitmap always accepts the new value, so the first assignment invalidates
        // and raises SwitchBackgroundChanged.
        if (p_SwitchBackground == null || !p_SwitchBackground.Equals(value))
        {
          p_SwitchBackground = value;
          Invalidate();

          OnSwitchBackgroundChanged(EventArgs.Empty);
        }
      }
    }

    #endregion Public Properties

    #region Event Handlers

    /// <summary>
    /// Draws nothing when hidden or with empty bounds. The draw opacity a is 0.66 normally, 0.5
    /// when disabled and 1 while hovered or pressed.
    /// </summary>
    public override void Draw(Graphics g, Point offset)
    {
      try
      {
        if (!Visible || Bounds.IsEmpty)
          return;

        float a = 0.66F;

        Color foreColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(a, 1F, 255F)), Color.White);

        Rectangle b = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);

        if (!Enabled)
        {
          a = 0.5F;

          foreColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(a, 1F, 255F)), Color.White);
        }
        else if (IsMouseDown || IsMouseOver)
        {
          a = 1F;

          foreColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(a, 1F, 255F)), Color.White);
        }

        // Frames 3 and 4 are tinted with EnabledColor and frames 1 and 2 with DisabledColor, so
        // the colour flips halfway through the animation.
        if (p_CurrentFrame >= 3)
        {
          Global.DrawImage(g, p_SwitchBackground, new Rectangle(b.X, b.Y, b.Width - 1, b.Height - 1), Global.EnabledColor, a);
        }
        else
        {
          Global.DrawImage(g, p_SwitchBackground, new Rectangle(b.X, b.Y, b.Width - 1, b.Height - 1), Global.DisabledColor, a);
        }
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion Event Handlers

    #region // TIMER

    private void p_Timer_Tick(object sender, EventArgs e)
    {
      try
      {
        // The direction depends on Checked, which keeps its old value during the animation:
        // checked counts down toward 1, and unchecked counts up toward 4.
        if (p_Checked)
        {
          CurrentFrame -= 1;

          UpdateImages();

          if (p_CurrentFrame <= 1)
          {
            p_Timer.Stop();

            // The timer stops first so the Checked setter's own Stop has nothing to cancel; the
            // setter then raises CheckedChanged before AnimationEnded.
            Checked = false;

            OnAnimationEnded(EventArgs.Empty);
          }
        }
        else
        {
          CurrentFrame += 1;

          UpdateImages();

          if (p_CurrentFrame >= 4)
          {
            p_Timer.Stop();

            Checked = true;

            OnAnimationEnded(EventArgs.Empty);
          }
        }
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion // TIMER

    #region Public Methods

    /// <summary>
    /// Animates only when state differs from the current state; otherwise it just snaps the frame
    /// to match. Checked keeps its old value during the animation and flips only when the timer
    /// reaches the last frame.
    /// </summary>
    public void Toggle(bool state)
    {
      try
      {
        p_Timer.Stop();

        bool isAnimating = false;

        // Assigning the value Checked already has only stops the timer; animation runs only when
        // state differs, and the frame is first snapped to the current end.
        if (p_Checked)
        {
          if (!state)
          {
            Checked = true;

            isAnimating = true;
          }

          CurrentFrame = 4;
        }
        else
        {
          if (state)
          {
            Checked = false;

            isAnimating = true;
          }

          CurrentFrame = 1;
        }

        UpdateImages();

        if (isAnimating)
          p_Timer.Start();
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion Public Methods

    #region Private Methods

    private void UpdateImages()
    {
      try
      {
        // Loads the bitmap named SwitchBG_ followed by the frame number, so frame 3 loads
        // SwitchBG_3; a frame outside 1–4 has no bitmap of that name.
        SwitchBackground = (Bitmap)Properties.Resources.ResourceManager.GetObject(string.Format("SwitchBG_{0}", p_CurrentFrame), Properties.Resources.Culture);

        Invalidate();
      }
      catch (Exception ex)
      {
        Global.LogEvent(GetType(), ex);
      }
    }

    #endregion Private Methods

    #region Protected Methods

    protected virtual void OnAnimationEnded(EventArgs e)
    {
      if (AnimationEnded != null)
        AnimationEnded(this, e);
    }

    protected virtual void OnCheckedChanged(EventArgs e)
    {
      if (CheckedChanged != null)
        CheckedChanged(this, e);
    }

    protected virtual void OnNewFrame(EventArgs e)
    {
      if (NewFrame != null)
        NewFrame(this, e);
    }

    protected virtual void OnSwitchBackgroundChanged(EventArgs e)
    {
      if (SwitchBackgroundChanged != null)
        SwitchBackgroundChanged(this, e);
    }

    #endregion Protected Methods
  }
}
