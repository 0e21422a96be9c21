/*
 * Renders one collapsible section of a category panel: a rounded card with an optional tinted
 * icon, plus a title label and a description label that it creates and keeps as child controls.
 * Its position is not stored. GetBounds recomputes it on every call by stacking the heights of the
 * categories listed before it in the owning VirtualCategoryPanel, so expanding or collapsing one
 * category moves every later one. Draw, DrawShadow and HitTest all work from that computed
 * rectangle. The input procedures forward events to the base class only while the owning panel is
 * enabled, visible and not fully transparent.
 */
namespace SolnoTia.Frontend
{
  /// <summary>
  /// Icon, Height, Alpha, Enabled, Owner and the child control list are inherited; this class adds
  /// the colors, the expansion flag and the two labels.
  /// </summary>
  public class VirtualCategory : Frontend.VirtualItem
  {
    //
    // CONSTRUCTOR
    //
    public VirtualCategory(string title,
                           string description,
                           System.Drawing.Color descriptionColor)
      : base()
    {
      // Fields are set directly so no changed events fire during construction. Categories start
      // expanded, with black on white.
      try
      {
        p_BackColor = System.Drawing.Color.White;
        p_Expanded = true;
        p_ForeColor = System.Drawing.Color.Black;

        p_LabelTitle = new VirtualLabel();
        p_LabelTitle.ForeColor = System.Drawing.Color.Black;
        // Label bounds are relative to the category's top-left corner. The title spans 24 to 46
        // and the description 46 to 78, both above 80, which lets Draw keep them when collapsed.
        p_LabelTitle.SetBounds(100, 24, 200, 22);
        p_LabelTitle.Text = title;
        // Adding the label to base.VirtualControls puts it in the child list that Draw walks. Its
        // text and color are then read and written through Title, Description and
        // DescriptionColor.
        base.VirtualControls.Add(p_LabelTitle);

        p_LabelDescription = new VirtualLabel();
        p_LabelDescription.ForeColor = descriptionColor;
        p_LabelDescription.SetBounds(100, 46, 350, 32);
        p_LabelDescription.Text = description;
        base.VirtualControls.Add(p_LabelDescription);
      }
      catch { }
    }

    //
    // EVENT TRIGGERS
    //
    protected virtual void OnBackColorChanged(System.EventArgs e)
    {
      // Raised only by the BackColor setter, after the repaint request.
      if (BackColorChanged != null)
        BackColorChanged(this, e);
    }

    protected virtual void OnDescriptionChanged(System.EventArgs e)
    {
      if (DescriptionChanged != null)
        DescriptionChanged(this, e);
    }

    protected virtual void OnDescriptionColorChanged(System.EventArgs e)
    {
      if (DescriptionColorChanged != null)
        DescriptionColorChanged(this, e);
    }

    protected virtual void OnExpandedChanged(System.EventArgs e)
    {
      if (ExpandedChanged != null)
        ExpandedChanged(this, e);
    }

    protected virtual void OnForeColorChanged(System.EventArgs e)
    {
      if (ForeColorChanged != null)
        ForeColorChanged(this, e);
    }

    protected virtual void OnTitleChanged(System.EventArgs e)
    {
      if (TitleChanged != null)
        TitleChanged(this, e);
    }

    //
    // PRIVATE PROPERTIES AND METHODS
    //
    private System.Drawing.Color p_BackColor;
    private bool p_Expanded;
    private System.Drawing.Color p_ForeColor;
    private VirtualLabel p_LabelTitle;
    private VirtualLabel p_LabelDescription;

    //
    // PUBLIC PROPERTIES AND METHODS
    //
    public event System.EventHandler BackColorChanged;
    public event System.EventHandler DescriptionChanged;
    public event System.EventHandler DescriptionColorChanged;
    public event System.EventHandler ExpandedChanged;
    public event System.EventHandler ForeColorChanged;
    public event System.EventHandler TitleChanged;

    /// <summary>
    /// Gets or sets the rendering transparency value of this category.
    /// </summary>
    public new float Alpha
    {
      get
      {
        return base.Alpha;
      }
      set
      {
        if (!base.Alpha.Equals(value))
        {
          // Out-of-range values are clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0. The
          // equality test runs on the raw value, so an out-of-range value is always clamped and
          // written. No event is raised.
          if (value < 0)
            value = 0;
          if (value > 1)
            value = 1;

          base.Alpha = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the color used to render the background of this category.
    /// </summary>
    public System.Drawing.Color BackColor
    {
      get
      {
        // This is the card's fill color; Draw keeps its RGB but takes the alpha from the owner
        // panel's Alpha.
        return p_BackColor;
      }
      set
      {
        if (!p_BackColor.Equals(value))
        {
          p_BackColor = value;
          // Invalidate redraws the owning panel, because the category has no surface of its own.
          Invalidate();

          OnBackColorChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets or sets the subtext shown below the title of this category.
    /// </summary>
    public string Description
    {
      get
      {
        return p_LabelDescription.Text;
      }
      set
      {
        // While the current text is null or empty, the setter always assigns and raises
        // DescriptionChanged, even for an identical value. Otherwise it acts only when the value
        // differs, and null counts as different.
        if (string.IsNullOrEmpty(p_LabelDescription.Text) ||
            !p_LabelDescription.Text.Equals(value))
        {
          p_LabelDescription.Text = value;

          OnDescriptionChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets or sets the color used to render the subtext of this category.
    /// </summary>
    public System.Drawing.Color DescriptionColor
    {
      get
      {
        return p_LabelDescription.ForeColor;
      }
      set
      {
        // The color lives on the label itself, so there is no separate field to keep in sync.
        if (!p_LabelDescription.ForeColor.Equals(value))
        {
          p_LabelDescription.ForeColor = value;

          OnDescriptionColorChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets or sets the enabled or disabled state of this category.
    /// </summary>
    public new bool Enabled
    {
      get
      {
        return base.Enabled;
      }
      set
      {
        if (!base.Enabled.Equals(value))
        {
          base.Enabled = value;
          // The labels mirror the category's state so they render as enabled or disabled with it.
          p_LabelTitle.Enabled = base.Enabled;
          p_LabelDescription.Enabled = base.Enabled;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Gets or sets an expanded or contracted state of this category.
    /// </summary>
    public bool Expanded
    {
      get
      {
        return p_Expanded;
      }
      set
      {
        // Only the event is raised, with no repaint. Because GetBounds reads this flag, the change
        // also moves every later category once the panel redraws.
        if (!p_Expanded.Equals(value))
        {
          p_Expanded = value;

          OnExpandedChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets or sets the color used to tint the icon of this category.
    /// </summary>
    public System.Drawing.Color ForeColor
    {
      get
      {
        // This color tints the icon, not the labels. Draw gives Black special treatment.
        return p_ForeColor;
      }
      set
      {
        if (!p_ForeColor.Equals(value))
        {
          p_ForeColor = value;
          Invalidate();

          OnForeColorChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets or sets the title of this category.
    /// </summary>
    public string Title
    {
      get
      {
        return p_LabelTitle.Text;
      }
      set
      {
        // Same rule as Description: an empty current title always accepts the value and raises
        // TitleChanged.
        if (string.IsNullOrEmpty(p_LabelTitle.Text) ||
            !p_LabelTitle.Text.Equals(value))
        {
          p_LabelTitle.Text = value;

          OnTitleChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Draws this category using the given System.Drawing.Graphics object. The values for X and Y of the offset determine what offset (in pixels) to render this category relative to its parent control.
    /// </summary>
    public override void Draw(System.Drawing.Graphics g, System.Drawing.Point offset)
    {
      try
      {
        if (base.Owner == null)
          return;

        // Drawing happens only under a VirtualPanel owner; with any other owner type the category
        // stays blank.
        VirtualPanel owner = base.Owner as VirtualPanel;
        if (owner != null)
        {
          // GetBounds is in panel space, so every drawn position below adds offset to it.
          System.Drawing.Rectangle p1 = GetBounds();
          // A rectangle starting above the panel origin is not drawn at all.
          if (p1.Y >= 0)
          {
            float roundness = 28;

            // The card fades with the owner: its alpha comes from the owner's Alpha passed through
            // Percent, while p_BackColor supplies only the RGB.
            System.Drawing.Color bg = System.Drawing.Color.FromArgb(
              System.Convert.ToInt32(RensaRix.Shared.Universal.Percent(owner.Alpha, 1, 255, "")),
              p_BackColor);
            // The card is inset 22 from the left and is 39 narrower, so it ends 17 short of the
            // right edge. It is 10 shorter than the bounds, leaving a gap before the next
            // category.
            System.Drawing.RectangleF p1p = new System.Drawing.RectangleF(
              offset.X + p1.X + 22,
              offset.Y + p1.Y,
              p1.Width - 39,
              p1.Height - 10);
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(bg))
              Backend.Global.FillRoundedRectangle(g, p1p, brush, roundness);

            // The icon is drawn at half its pixel size, 38 right and 20 down from the category
            // origin.
            if (base.Icon != null)
            {
              System.Drawing.Color fore = this.ForeColor;
              // Color.Equals matches only a color that also compares as the known Black, so a
              // black built with FromArgb takes the other branch. That branch uses half the owner
              // alpha instead of a quarter.
              if (fore.Equals(System.Drawing.Color.Black))
              {
                Backend.Global.DrawImage(g, base.Icon,
                            new System.Drawing.Rectangle(
                            offset.X + p1.X + 38,
                            offset.Y + p1.Y + 20,
                            base.Icon.Width / 2,
                            base.Icon.Height / 2),
                            this.ForeColor, owner.Alpha / 4, 0, 0);
              }
              else
              {               
                Backend.Global.DrawImage(g, base.Icon,
                            new System.Drawing.Rectangle(
                            offset.X + p1.X + 38,
                            offset.Y + p1.Y + 20,
                            base.Icon.Width / 2,
                            base.Icon.Height / 2),
                            this.ForeColor, owner.Alpha / 2, 0, 0);
              }
            }

            // All child shadows go in a first pass so no shadow falls over a sibling. A collapsed
            // category draws no child shadows.
            foreach (VirtualControl c in VirtualControls)
            {
              if (p_Expanded)
                c.DrawShadow(g, new System.Drawing.Point(offset.X + p1.X, offset.Y + p1.Y));
            }
            foreach (VirtualControl c in VirtualControls)
            {
              if (p_Expanded)
              {
                c.Draw(g, new System.Drawing.Point(offset.X + p1.X, offset.Y + p1.Y));
              }
              else
              {
                // A collapsed category draws only children whose top is above 80, such as the two
                // labels. This matches the fixed collapsed height of 100.
                if (c.Bounds.Y < 80)
                  c.Draw(g, new System.Drawing.Point(offset.X + p1.X, offset.Y + p1.Y));
              }
            }
          }
        }
      }
      catch (System.Exception er)
      {
        // Errors are logged with the type and swallowed, so the panel's paint continues.
        Backend.Global.LogEvent(this.GetType(), er, false, true, true);
      }
    }

    /// <summary>
    /// Returns a bounding box that defines the location and size of this category during rendering.
    /// </summary>
    public override System.Drawing.Rectangle GetBounds()
    {
      // x is always 0 and y starts at 80, so the first category begins 80 below the panel origin.
      int x = 0;
      int y = 80;
      int width = 0;
      int height = 100;
      // Collapsed categories are always 100 tall; expanded ones use the inherited Height.
      if (p_Expanded)
        height = Height;

      if (Owner != null)
      {
        VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
        if (owner != null)
        {
          // Each earlier category's height is added in list order. With a collapsed category (100)
          // and an expanded one of Height 250 before this one, y is 80 + 100 + 250 = 430. The walk
          // stops at this category or at the first entry that is not a VirtualCategory. If this
          // category is absent, every category is summed.
          for (int c = 0; c < owner.Categories.Count; c++)
          {
            VirtualCategory cat = owner.Categories[c] as VirtualCategory;
            if (cat == null)
              break;
            if (cat.Equals(this))
              break;
            y += cat.GetBounds().Height;
          }

          // The width is the owner's full width. If the owner is not a VirtualCategoryPanel, the
          // width is 0 and y stays 80.
          width = owner.Width;
        }
      }

      return new System.Drawing.Rectangle(x, y, width, height);
    }

    /// <summary>
    /// Returns a value determining if the point of a mouse event intersects with this category or not.
    /// </summary>
    public override bool HitTest(System.Windows.Forms.MouseEventArgs e)
    {
      // e is tested against the GetBounds rectangle without any draw offset, so its coordinates
      // must be in that same panel space.
      if (Owner != null)
      {
        VirtualPanel owner = Owner as VirtualPanel;
        if (owner != null)
        {
          if (!owner.Enabled)
            return false;
        }
      }

      // This calls the hiding Enabled property, the same flag that was mirrored onto the labels.
      if (!Enabled)
        return false;

      System.Drawing.Rectangle bounds = GetBounds();
      if (bounds.Contains(new System.Drawing.Point(e.X, e.Y)))
        return true;

      return false;
    }

    /// <summary>
    /// Invalidates the owner of this category, forcing it to redraw.
    /// </summary>
    public override void Invalidate()
    {
      // The more specific VirtualCategoryPanel is checked first. With neither owner type, nothing
      // is invalidated.
      if (Owner != null)
      {
        VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
        if (owner != null)
        {
          owner.Invalidate();
          // On Linux the owner's Update is also called straight away, so the repaint is carried
          // out immediately rather than only queued.
          if (RensaRix.Shared.Platform.IsLinux)
            owner.Update();
          return;
        }

        VirtualPanel panel = Owner as VirtualPanel;
        if (panel != null)
        {
          panel.Invalidate();
          if (RensaRix.Shared.Platform.IsLinux)
            panel.Update();
          return;
        }
      }
    }

    /// <summary>
    /// Updates the fonts of the title and description labels of this category.
    /// </summary>
    public override void UpdateFonts()
    {
      try
      {
        // Pixel units fix the font sizes in pixels rather than points.
        System.Drawing.GraphicsUnit units = System.Drawing.GraphicsUnit.Pixel;
        byte charSet = 0;
        // Both labels use the InterBold family. The description requests Regular style at 14, the
        // title Bold at 16.
        p_LabelTitle.Font = new System.Drawing.Font(Backend.Global.InterBold, (float)16, System.Drawing.FontStyle.Bold, units, charSet);
        p_LabelDescription.Font = new System.Drawing.Font(Backend.Global.InterBold, (float)14, System.Drawing.FontStyle.Regular, units, charSet);
      }
      catch (System.Exception er)
      {
        Backend.Global.LogEvent(this.GetType(), er, false, true, true);
      }
    }

    /// <summary>
    /// Draws one soft shadow from the same GetBounds rectangle that Draw uses. Draw does not call
    /// it, so the shadow sits under the card only if the owner calls this before Draw.
    /// </summary>
    public void DrawShadow(System.Drawing.Graphics g, System.Drawing.Point offset)
    {
      try
      {
        if (base.Owner == null)
          return;

        if (base.Owner is VirtualPanel)
        {
          System.Drawing.Rectangle p1 = GetBounds();
          // The default shadow is broad and faint: it extends 70 past the left edge, 75 past the
          // right, 25 above and 15 below, at alpha 14.
          System.Drawing.RectangleF p1p = new System.Drawing.RectangleF(
            (offset.X + p1.X - 70),
            (offset.Y + p1.Y - 25),
            (p1.Width + 145),
            (p1.Height + 40));

          int shadowAlpha = 14;
          if (p1.Y >= 0)
          {
            // An expanded category taller than 100 gets a tighter, darker shadow that extends 15
            // on each side, at alpha 50.
            if (p_Expanded && Height > 100)
            {
              p1p = new System.Drawing.Rectangle(
                  offset.X + p1.X - 15,
                  offset.Y + p1.Y - 25,
                  p1.Width + 30,
                  p1.Height + 40);
              shadowAlpha = 50;
            }

            Backend.Global.DrawShadow(g, p1p, System.Drawing.Color.FromArgb(shadowAlpha, System.Drawing.Color.Black), 20);
          }
        }
      }
      catch (System.Exception er)
      {
        Backend.Global.LogEvent(this.GetType(), er, false, true, true);
      }
    }

    /// <summary>
    /// Returns false without forwarding when the owner panel is disabled, hidden or has Alpha
    /// exactly 0, so categories of a faded-out panel ignore keys. An exception from the base call
    /// also yields false. Otherwise it returns what the base class reports.
    /// </summary>
    internal override bool KeyDownProc(System.Windows.Forms.KeyEventArgs e)
    {
      bool resolved = false;

      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.KeyDownProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// Character input passes the same owner gate before reaching the base class.
    /// </summary>
    internal override bool KeyPressProc(System.Windows.Forms.KeyPressEventArgs e)
    {
      bool resolved = false;

      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.KeyPressProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// Key releases are gated like key presses, so a release while the panel is hidden is not
    /// forwarded.
    /// </summary>
    internal override bool KeyUpProc(System.Windows.Forms.KeyEventArgs e)
    {
      bool resolved = false;

      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.KeyUpProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// Clicks are dropped under the same conditions, before the base class can act on them.
    /// </summary>
    internal override bool MouseClickProc(System.Windows.Forms.MouseEventArgs e)
    {
      bool resolved = false;

      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.MouseClickProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// A press on a disabled, hidden or fully transparent panel never reaches the base class.
    /// </summary>
    internal override bool MouseDownProc(System.Windows.Forms.MouseEventArgs e)
    {
      bool resolved = false;

      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.MouseDownProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// Leave events are gated too, so a leave that arrives while the panel is hidden or disabled is
    /// not passed to the base class.
    /// </summary>
    internal override bool MouseLeaveProc(System.Windows.Forms.MouseEventArgs e)
    {
      bool resolved = false;
      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.MouseLeaveProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// Movement is forwarded only while the owner panel is usable; the result is the base class's.
    /// </summary>
    internal override bool MouseMoveProc(System.Windows.Forms.MouseEventArgs e)
    {
      bool resolved = false;
      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.MouseMoveProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// A release is ignored under the same owner conditions as the press.
    /// </summary>
    internal override bool MouseUpProc(System.Windows.Forms.MouseEventArgs e)
    {
      bool resolved = false;
      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.MouseUpProc(e);
      }
      catch { }

      return resolved;
    }

    /// <summary>
    /// Wheel input is dropped on the same conditions; any exception from the base call yields
    /// false.
    /// </summary>
    internal override bool MouseWheelProc(System.Windows.Forms.MouseEventArgs e)
    {
      bool resolved = false;
      try
      {
        if (Owner != null)
        {
          VirtualPanel owner = Owner as VirtualPanel;
          if (owner != null)
          {
            if (!owner.Enabled || !owner.Visible || owner.Alpha.Equals(0))
              return false;
          }
        }

        resolved = base.MouseWheelProc(e);
      }
      catch { }

      return resolved;
    }
  }
}
