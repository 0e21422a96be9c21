/*
 * Paints a clickable virtual control as a rounded rectangle whose fill, outline and text color
 * follow its state: disabled, pressed, hovered or idle. Eight appearance properties each keep a
 * private field, and their setters raise a matching changed event only when the new value differs.
 * Draw first settles the colors, then paints in a fixed order: optional background clearing, the
 * default-button glow, the fill or pushed shape, the outline, the image and last the text, so each
 * later layer sits on top. Any exception while drawing is logged instead of reaching the caller.
 */
namespace SolnoTia.Frontend
{
  /// <summary>
  /// Bounds, Visible, Enabled, the mouse state flags and the base colors are inherited; this class
  /// adds only its own fields, events and the painting.
  /// </summary>
  public class VirtualButton : Frontend.VirtualControl
  {
    //
    // CONSTRUCTOR
    //
    public VirtualButton()
      : base()
    {
      // Fields are assigned directly rather than through the properties, so building the button
      // raises no changed events and requests no repaint.
      try
      {
        // Near is the only alignment value Draw treats differently, and only for image placement;
        // Center is the starting value.
        Alignment = System.Drawing.StringAlignment.Center;
        Padding = new System.Windows.Forms.Padding(30, 30, 30, 30);

        p_BorderColor = System.Drawing.Color.Transparent;
        p_ClearBackground = false;
        p_Default = false;
        p_DialogResult = System.Windows.Forms.DialogResult.None;
        p_DrawBackground = false;
        // By default a disabled button keeps its own colors at reduced opacity; false makes Draw
        // use a white fill with the global dark control color as the outline.
        p_DrawDisabled = true;
        p_Pushed = false;
        p_TabStyle = false;
      }
      catch { }
    }

    //
    // EVENT TRIGGERS
    //
    protected virtual void OnBorderColorChanged(System.EventArgs e)
    {
      // Each trigger is virtual so a subclass can react to the change; with no subscribers nothing
      // happens.
      if (BorderColorChanged != null)
        BorderColorChanged(this, e);
    }

    protected virtual void OnClearBackgroundChanged(System.EventArgs e)
    {
      if (ClearBackgroundChanged != null)
        ClearBackgroundChanged(this, e);
    }

    protected virtual void OnDefaultChanged(System.EventArgs e)
    {
      if (DefaultChanged != null)
        DefaultChanged(this, e);
    }

    protected virtual void OnDialogResultChanged(System.EventArgs e)
    {
      if (DialogResultChanged != null)
        DialogResultChanged(this, e);
    }

    protected virtual void OnDrawBackgroundChanged(System.EventArgs e)
    {
      if (DrawBackgroundChanged != null)
        DrawBackgroundChanged(this, e);
    }

    protected virtual void OnDrawDisabledChanged(System.EventArgs e)
    {
      if (DrawDisabledChanged != null)
        DrawDisabledChanged(this, e);
    }

    protected virtual void OnPushedChanged(System.EventArgs e)
    {
      if (PushedChanged != null)
        PushedChanged(this, e);
    }

    protected virtual void OnTabStyleChanged(System.EventArgs e)
    {
      if (TabStyleChanged != null)
        TabStyleChanged(this, e);
    }

    //
    // PRIVATE PROPERTIES AND METHODS
    //
    private System.Drawing.Color p_BorderColor;
    private bool p_ClearBackground;
    private bool p_Default;
    private System.Windows.Forms.DialogResult p_DialogResult;
    private bool p_DrawBackground;
    private bool p_DrawDisabled;
    /// <summary>
    /// When true, Draw replaces the normal fill with a BackColor shape, which takes precedence over
    /// the hover and press fill colors.
    /// </summary>
    private bool p_Pushed;
    /// <summary>
    /// TabStyle keeps the 28-unit corner roundness even on short buttons and, when pushed, leaves
    /// the lower corners rounded.
    /// </summary>
    private bool p_TabStyle;

    //
    // PUBLIC PROPERTIES AND METHODS
    //
    public event System.EventHandler BorderColorChanged;
    public event System.EventHandler ClearBackgroundChanged;
    public event System.EventHandler DefaultChanged;
    public event System.EventHandler DialogResultChanged;
    public event System.EventHandler DrawBackgroundChanged;
    public event System.EventHandler DrawDisabledChanged;
    public event System.EventHandler PushedChanged;
    public event System.EventHandler TabStyleChanged;

    public System.Drawing.Color BorderColor
    {
      get { return p_BorderColor; }
      set
      {
        // Color.Equals compares the ARGB value together with the named-color state, so a color
        // with equal components but a different name still counts as a change.
        if (!p_BorderColor.Equals(value))
        {
          p_BorderColor = value;
          // The repaint is requested before the event, so it is already queued even if a handler
          // throws.
          Invalidate();

          OnBorderColorChanged(System.EventArgs.Empty);
        }
      }
    }

    public bool ClearBackground
    {
      get { return p_ClearBackground; }
      set
      {
        // Unlike BorderColor, this setter requests no repaint; the new value takes effect on the
        // next Draw.
        if (!p_ClearBackground.Equals(value))
        {
          p_ClearBackground = value;

          OnClearBackgroundChanged(System.EventArgs.Empty);
        }
      }
    }

    public bool Default
    {
      get { return p_Default; }
      set
      {
        // Default only affects the hover and press glow in Draw; the setter does not repaint.
        if (!p_Default.Equals(value))
        {
          p_Default = value;

          OnDefaultChanged(System.EventArgs.Empty);
        }
      }
    }

    public System.Windows.Forms.DialogResult DialogResult
    {
      get { return p_DialogResult; }
      set
      {
        // The value is stored and reported through the event; the setter does not repaint.
        if (!p_DialogResult.Equals(value))
        {
          p_DialogResult = value;

          OnDialogResultChanged(System.EventArgs.Empty);
        }
      }
    }

    public bool DrawBackground
    {
      get { return p_DrawBackground; }
      set
      {
        // Changing this does not repaint; Draw reads the field on its next pass.
        if (!p_DrawBackground.Equals(value))
        {
          p_DrawBackground = value;

          OnDrawBackgroundChanged(System.EventArgs.Empty);
        }
      }
    }

    public bool DrawDisabled
    {
      get { return p_DrawDisabled; }
      set
      {
        if (!p_DrawDisabled.Equals(value))
        {
          p_DrawDisabled = value;

          OnDrawDisabledChanged(System.EventArgs.Empty);
        }
      }
    }

    public bool Pushed
    {
      get { return p_Pushed; }
      set
      {
        // The new pushed state appears only on the next Draw, because this setter does not
        // repaint.
        if (!p_Pushed.Equals(value))
        {
          p_Pushed = value;

          OnPushedChanged(System.EventArgs.Empty);
        }
      }
    }

    public bool TabStyle
    {
      get { return p_TabStyle; }
      set
      {
        if (!p_TabStyle.Equals(value))
        {
          p_TabStyle = value;

          OnTabStyleChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Paints into g at Bounds shifted by offset, so an owner can render the button at a nested or
    /// scrolled position.
    /// </summary>
    public override void Draw(System.Drawing.Graphics g, System.Drawing.Point offset)
    {
      try
      {
        // Hidden or zero-size buttons draw nothing, not even the clearing strip.
        if (!Visible)
          return;
        if (Bounds.IsEmpty)
          return;

        // alpha is the opacity factor used for every state-dependent color: 1 when idle, .66 when
        // hovered or pressed, .33 when disabled.
        float alpha = 1;
        float roundness = 28;

        // Both start transparent, so without DrawBackground and without hover or press there is no
        // fill or outline, only image and text.
        System.Drawing.Color bg = System.Drawing.Color.Transparent;
        System.Drawing.Color border = System.Drawing.Color.Transparent;
        System.Drawing.Color fore = this.ForeColor;
        System.Drawing.Rectangle p1 = new System.Drawing.Rectangle(Bounds.X + offset.X,
                                                                   Bounds.Y + offset.Y,
                                                                   Bounds.Width,
                                                                   Bounds.Height);

        // Short buttons get tighter corners: a 40-high button uses 14, while a 60-high one keeps
        // 28. TabStyle restores 28 at any height.
        if (p1.Height < 50)
          roundness = 14;
        if (p_TabStyle)
          roundness = 28;

        // diameter is half the roundness (14 or 7) and sizes the squares a pushed button paints
        // over its lower corners.
        float diameter = roundness / 2;

        // These copies keep the base color's RGB but replace its alpha with the Percent result for
        // the current factor. A color whose own alpha is zero is left transparent.
        if (p_DrawBackground)
        {
          if (this.BackColor.A > 0)
            bg = System.Drawing.Color.FromArgb(
              System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
              this.BackColor);
          if (this.BorderColor.A > 0)
            border = System.Drawing.Color.FromArgb(
              System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
              this.BorderColor);
        }

        // The state branches are exclusive and checked in order: disabled wins over pressed, and
        // pressed wins over hover.
        if (!Enabled)
        {
          alpha = .33f;

          if (p_DrawBackground)
          {
            // With DrawDisabled the button's own colors are redone at alpha .33; without it they
            // are swapped for white and the dark control color.
            if (p_DrawDisabled)
            {
              if (this.BackColor.A > 0)
                bg = System.Drawing.Color.FromArgb(
                  System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
                  this.BackColor);
              if (this.BorderColor.A > 0)
                border = System.Drawing.Color.FromArgb(
                  System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
                  this.BorderColor);
            }
            else
            {
              bg = System.Drawing.Color.FromArgb(
                System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
                System.Drawing.Color.White);
              border = System.Drawing.Color.FromArgb(
                System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
                Backend.Global.ControlColorDark);
            }
          }
          else
          {
            // Without DrawBackground a disabled button always has no fill or outline.
            bg = System.Drawing.Color.Transparent;
            border = System.Drawing.Color.Transparent;
          }

          // Disabled text uses DisabledColor instead of any darkened or lightened ForeColor.
          fore = this.DisabledColor;
        }
        else if (IsMouseDown)
        {
          // Pressing changes only the fill and the text: the fill is BackColor darkened by 10 at
          // alpha .66 and the text is darkened by 25. The outline keeps whatever was chosen above.
          // This fill is set even when DrawBackground is false, so a plain button still shows
          // feedback.
          alpha = .66f;

          if (this.BackColor.A > 0)
            bg = System.Drawing.Color.FromArgb(
              System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
              Backend.Global.Darken(this.BackColor, 10));

          fore = Backend.Global.Darken(this.ForeColor, 25);
        }
        else if (IsMouseOver)
        {
          // Hover uses the plain BackColor at alpha .66 and lightens the text by 10. As with
          // pressing, this fill applies even without DrawBackground.
          alpha = .66f;

          if (this.BackColor.A > 0)
            bg = System.Drawing.Color.FromArgb(
              System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
              this.BackColor);

          fore = Backend.Global.Lighten(this.ForeColor, 10);
        }

        // ClearBackground repaints the owner panel's BackColor around the button to cover what was
        // drawn before. It paints a 20-unit vertical gradient above, from transparent to the panel
        // color, then a solid block widened by 10 on each side and extended 20 below. It is
        // skipped when the owner is not a VirtualPanel.
        if (p_ClearBackground && Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            System.Drawing.RectangleF p1p = new System.Drawing.RectangleF(p1.X - 10, p1.Y - 20, p1.Width + 20, 20);
            using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
              p1p,
              System.Drawing.Color.Transparent,
              owner.BackColor,
              System.Drawing.Drawing2D.LinearGradientMode.Vertical))
            {
              g.FillRectangle(brush, p1p);
            }

            p1p = new System.Drawing.RectangleF(p1.X - 10, p1.Y, p1.Width + 20, p1.Height + 20);
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(owner.BackColor))
            {
              g.FillRectangle(brush, p1p);
            }
          }
        }
        // The glow appears only for an enabled Default button that is hovered or pressed. It is
        // drawn before the fill so the button covers its center. The rectangle extends 10 left and
        // right, 5 above and 15 below.
        if (IsMouseDown || IsMouseOver)
        {
          if (p_Default && Enabled)
            Backend.Global.DrawShadow(g, new System.Drawing.RectangleF(p1.X - 10,
                                                                       p1.Y - 5,
                                                                       p1.Width + 20,
                                                                       p1.Height + 20),
                                      System.Drawing.Color.FromArgb(100, this.BackColor),
                                      20);
        }

        // Pushed ignores bg and fills with BackColor at the current state alpha. Because only
        // BackColor's RGB is kept, the shape shows even when BackColor itself has zero alpha.
        if (p_Pushed)
        {
          using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(
            System.Drawing.Color.FromArgb(
              System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(alpha, 1, 255, "")),
              this.BackColor)))
          {
            // Width and height shrink by 1 so the shape stays within Bounds.
            Backend.Global.FillRoundedRectangle(g, new System.Drawing.RectangleF(p1.X,
                                                                                 p1.Y,
                                                                                 p1.Width - 1,
                                                                                 p1.Height - 1),
                                                brush,
                                                roundness);
            // Non-tab buttons paint diameter-sized squares over the bottom-left and bottom-right
            // corners, for example 14 by 14 when roundness is 28, filling in those corners.
            if (!p_TabStyle)
            {
              g.FillRectangle(brush,
                              p1.X,
                              p1.Y + p1.Height - diameter - 1,
                              diameter,
                              diameter);
              g.FillRectangle(brush,
                              p1.X + p1.Width - diameter - 1,
                              p1.Y + p1.Height - diameter - 1,
                              diameter,
                              diameter);
            }
          }
        }
        else
        {
          // This is skipped when bg stayed transparent, which is the idle state without
          // DrawBackground.
          if (bg.A > 0)
          {
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(bg))
            {
              Backend.Global.FillRoundedRectangle(g, new System.Drawing.RectangleF(p1.X,
                                                                                   p1.Y,
                                                                                   p1.Width - 1,
                                                                                   p1.Height - 1),
                                                  brush,
                                                  roundness);
            }
          }
        }
        // The outline is drawn after either fill so it stays on top. It uses a default Pen of
        // width 1 in the chosen border color.
        if (border.A > 0)
        {
          using (System.Drawing.Pen pen = new System.Drawing.Pen(border))
          {
            Backend.Global.DrawRoundedRectangle(g, new System.Drawing.RectangleF(p1.X,
                                                                                 p1.Y,
                                                                                 p1.Width - 1,
                                                                                 p1.Height - 1),
                                                pen,
                                                roundness);
          }
        }

        // With text present the image goes beside it. ScaleImage stretches it over the whole
        // button. Near alignment puts its right edge at one third of the width: a 300-wide button
        // with a 24-wide image draws it from X+76 to X+100. Any other alignment places it 4 units
        // in from the left. In both unscaled cases it is centered vertically and shifted by
        // ImageOffset.
        if (this.Image != null)
        {
          if (!string.IsNullOrEmpty(this.Text))
          {
            if (ScaleImage)
            {
              Backend.Global.DrawImage(g, this.Image, new System.Drawing.Rectangle(p1.X,
                                                                                   p1.Y,
                                                                                   p1.Width - 1,
                                                                                   p1.Height - 1),
                                       fore, 1, 0, 0);
            }
            else
            {
              if (Alignment.Equals(System.Drawing.StringAlignment.Near))
              {
                Backend.Global.DrawImage(g, this.Image,
                                         new System.Drawing.Rectangle(p1.X - this.Image.Width + p1.Width / 3 +
                                                                      this.ImageOffset.X,
                                                                      p1.Y + p1.Height / 2 - this.Image.Height / 2 +
                                                                      this.ImageOffset.Y,
                                                                      this.Image.Width,
                                                                      this.Image.Height),
                                         fore, 1, 0, 0);
              }
              else
              {
                Backend.Global.DrawImage(g, this.Image,
                                         new System.Drawing.Rectangle(p1.X + 4 + this.ImageOffset.X,
                                                                      p1.Y + p1.Height / 2 - this.Image.Height / 2 +
                                                                      this.ImageOffset.Y,
                                                                      this.Image.Width,
                                                                      this.Image.Height),
                                         fore, 1, 0, 0);
              }
            }
          }
          else
          {
            // Without text the image is either stretched over the button or centered on both axes;
            // ImageOffset is not applied here.
            if (ScaleImage)
            {
              Backend.Global.DrawImage(g, this.Image, new System.Drawing.Rectangle(p1.X,
                                                                                   p1.Y,
                                                                                   p1.Width - 1,
                                                                                   p1.Height - 1),
                                       fore, 1, 0, 0);
            }
            else
            {
              Backend.Global.DrawImage(g, this.Image,
                                       new System.Drawing.Rectangle(p1.X + p1.Width / 2 - this.Image.Width / 2,
                                                                    p1.Y + p1.Height / 2 - this.Image.Height / 2,
                                                                    this.Image.Width,
                                                                    this.Image.Height),
                                       fore, 1, 0, 0);
            }
          }
        }
        // Text is always centered both ways in the shrunk bounds, whatever Alignment says, in the
        // fore color chosen by the state branches.
        if (!string.IsNullOrEmpty(this.Text))
          Backend.Global.DrawString(g, this.Text,
                                    this.Font, fore,
                                    new System.Drawing.Rectangle(p1.X,
                                                                 p1.Y,
                                                                 p1.Width - 1,
                                                                 p1.Height - 1),
                                    System.Drawing.StringAlignment.Center,
                                    System.Drawing.StringAlignment.Center,
                                    true, true, false);
      }
      catch (System.Exception er)
      {
        // Drawing errors are logged with the control's type and swallowed, so the exception never
        // propagates to the owner's paint code.
        Backend.Global.LogEvent(this.GetType(), er, false, true, true);
      }
    }
  }
}
