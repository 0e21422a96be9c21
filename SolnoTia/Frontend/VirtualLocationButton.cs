/*
 * Draws a rounded selector row that shows the chosen country's flag and name, or "Fastest" with a
 * lightning bolt when no location is attached, followed by an expand arrow. Each paint reads the
 * location from the Tag of the VirtualCategoryPanel that owns this button's VirtualCategory, so
 * nothing is cached here. Setting Loading starts a WinForms timer. Each tick advances a rotation
 * angle and invalidates, and Draw swaps the icon for a spinning loading image until Loading is
 * cleared. DrawShadow repeats Draw's background decision, so a shadow appears only under a painted
 * background.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Both drawing overrides shift Bounds by the offset they receive, so the button can be painted
    /// into a parent surface at any origin.
    /// </summary>
    public class VirtualLocationButton : VirtualButton
    {

        #region Members

        /// <summary>
        /// Current spinner rotation in degrees. It stays on multiples of 30 from 0 to 330 because
        /// the tick handler wraps it to 0 on reaching 360.
        /// </summary>
        private float p_Angle;
        /// <summary>
        /// Drives the loading animation. Its Enabled flag is the Loading state itself, so there is
        /// no second flag to keep in sync.
        /// </summary>
        private Timer p_Timer;

        #endregion

        #region Constructors

        public VirtualLocationButton()
        {
            try
            {
                // Initialize members
                p_Angle = 0;
                p_Timer = new Timer();

                // Setup timer
                p_Timer.Interval = 50;
                // At 50 ms per tick and 30 degrees per step, the spinner completes a turn every 12
                // ticks, which is 600 ms.
                p_Timer.Tick += p_Timer_Tick;
            }
            catch
            {
            }
        }

        #endregion

        #region Properties

        public Boolean Loading
        {
            get
            {
                return this.p_Timer.Enabled;
            }
            set
            {
                // Start and Stop run only on a real change, so assigning the same value again
                // neither restarts the timer nor repaints.
                if ((value == true) && (this.p_Timer.Enabled == false))
                {
                    this.p_Timer.Start();
                    // Repaints at once so the flag or bolt is replaced by the spinner without
                    // waiting for the first tick.
                    this.Invalidate();
                }
                else
                {
                    if ((value == false) && (this.p_Timer.Enabled == true))
                    {
                        this.p_Timer.Stop();
                        // Repaints so the icon comes back. p_Angle is not reset, so the next start
                        // resumes from the last angle.
                        this.Invalidate();
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Paints the background, the "Selected Location" label, the value text, the icon or
        /// spinner, and finally the expand arrow. Any exception is logged through Global.LogEvent
        /// and not rethrown.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                // Check visible 
                if (this.Visible == false || this.Bounds.IsEmpty == true)
                {
                    // A hidden button or an empty Bounds draws nothing.
                    return;
                }

                // Initialize
                Single alpha = 0.66F;
                // Corner radius of the background fill. alpha only affects the expand arrow: 0.66
                // at rest, 1 when hovered or pressed, 0.33 when disabled.
                Single roundSize = 32;
                // Pressed darkens BackColor by 10 and the fore and label colours by 25. Hover
                // keeps BackColor and lightens fore and label by 10. At rest the fill is white.
                Color backColor = Color.White;
                Color foreColor = this.ForeColor;
                // The label box fills the top two thirds, and the value box starts a third of the
                // way down. For a 64 pixel height both are 64/3*2-4 = 38 high, and the value box
                // starts at y+21.
                Color labelColor = Global.LabelColor;
                // Stays empty unless the owner chain is VirtualCategory then VirtualCategoryPanel.
                // A null panel Tag gives "Fastest" with a bolt. Otherwise the text is the country
                // name of the VirtualLocation in Tag, shown with its flag, and a small bolt is
                // overlaid at the flag's top right when the name ends in a space or contains no ",
                // ". Icons are skipped while the timer runs.
                String text = String.Empty;

                // Copy bounds 
                Rectangle bounds = new Rectangle(this.Bounds.X + offset.X, this.Bounds.Y + offset.Y, this.Bounds.Width, this.Bounds.Height);

                // Check draw background
                if (this.DrawBackground == false)
                {
                    // Without DrawBackground the alpha test below fails, so no rounded fill is
                    // painted.
                    backColor = Color.Transparent;
                }

                // Check disabled
                if (this.Enabled == false)
                {
                    // Update draw variables
                    alpha = 0.33F;

                    // Check draw background
                    if (this.DrawBackground == true)
                    {
                        backColor = Color.White;
                    }
                    else
                    {
                        backColor = Color.Transparent;
                    }

                    // When disabled, hover and press are ignored, and the value text, label and
                    // arrow are all drawn in DisabledColor.
                    foreColor = this.DisabledColor;
                    labelColor = this.DisabledColor;
                }
                else
                {
                    // Check mouse down
                    if (this.IsMouseDown == true)
                    {
                        // Update image alpha
                        alpha = 1F;

                        // Update back color
                        backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(alpha, 1, 255, "")), Global.Darken(this.BackColor, 10));

                        // Update image color
                        foreColor = Global.Darken(this.ForeColor, 25);

                        // Update label color
                        labelColor = Global.Darken(Global.LabelColor, 25);
                    }
                    else if (this.IsMouseOver == true)
                    {
                        // Update image alpha
                        alpha = 1F;

                        // Update back color
                        backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(alpha, 1, 255, "")), BackColor);

                        // Update image color
                        foreColor = Global.Lighten(this.ForeColor, 10);

                        // Update label color
                        labelColor = Global.Lighten(Global.LabelColor, 10);
                    }
                }

                // Check back color
                if (backColor.A > 0)
                {
                    // Initialize brush
                    using (SolidBrush brush = new SolidBrush(backColor))
                    {
                        // Draw rounded rectangle
                        Global.FillRoundedRectangle(g, new RectangleF(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1), brush, roundSize);
                    }
                }

                // Initialize category
                VirtualCategory category = this.Owner as VirtualCategory;

                // Check category
                if (category != null)
                {
                    // Initialize category panel
                    VirtualCategoryPanel categoryPanel = category.Owner as VirtualCategoryPanel;

                    // Check category panel
                    if (categoryPanel != null)
                    {
                        // Check value
                        if (categoryPanel.Tag != null)
                        {
                            // Get location
                            VirtualLocation location = categoryPanel.Tag as VirtualLocation;

                            // Get text
                            text = location.Country.Name;

                            // Check timer
                            if (this.p_Timer.Enabled == false)
                            {
                                // Draw flag
                                g.DrawImage(
                                        location.Country.Flag,
                                        new Rectangle(bounds.X + 13, bounds.Y + 17, 30, 30),
                                        0,
                                        0,
                                        location.Country.Flag.Width,
                                        location.Country.Flag.Height,
                                        GraphicsUnit.Pixel
                                        );

                                // Check text
                                if ((text.EndsWith(" ") == true) || (text.Contains(", ") == false))
                                {
                                    // Draw lightning
                                    Global.DrawLightningBolt(g, new Rectangle(bounds.X + 31, bounds.Y + 14, 17, 17), true);
                                }
                            }
                        }
                        else
                        {
                            // Set text
                            text = "Fastest";

                            // Check timer
                            if (this.p_Timer.Enabled == false)
                            {
                                // Draw image
                                Global.DrawLightningBolt(g, new Rectangle(bounds.X + 13, bounds.Y + 16, 30, 30), false);
                            }
                        }
                    }

                    // Draw label
                    Global.DrawString(
                        g,
                        "Selected Location",
                        category.Font,
                        labelColor,
                        new Rectangle(bounds.X + 56, bounds.Y, bounds.Width - 57, ((bounds.Height / 3 * 2) - 4)),
                        StringAlignment.Near,
                        StringAlignment.Center,
                        true,
                        true,
                        false
                        );
                }

                // Check text
                if (String.IsNullOrEmpty(text) == false)
                {
                    // Draw text
                    Global.DrawString(
                        g,
                        text,
                        this.Font,
                        foreColor,
                        new Rectangle(bounds.X + 56, bounds.Y + (bounds.Height / 3), bounds.Width - 57, ((bounds.Height / 3 * 2) - 4)),
                        StringAlignment.Near,
                        StringAlignment.Center,
                        true,
                        true,
                        false
                        );
                }

                // Check timer
                if (this.p_Timer.Enabled == true)
                {
                    // Setup loading graphics
                    g.TranslateTransform(bounds.X + 28, bounds.Y + (bounds.Height / 2 - 1));
                    // Rotates the spinner about its own centre: the origin moves to (x+28,
                    // middle-1), the angle is applied, then a 30x30 image is drawn from -15 to 15
                    // around that point.
                    g.RotateTransform(this.p_Angle);

                    // Draw loading image
                    g.DrawImage(
                        Resources.Loading,
                        new Rectangle(-15, -15, 30, 30),
                        0,
                        0,
                        Resources.Loading.Width,
                        Resources.Loading.Height,
                        GraphicsUnit.Pixel
                        );

                    // Reset loading graphics
                    g.RotateTransform(-this.p_Angle);
                    // The transform is undone in reverse order, rotation first, so the expand
                    // arrow drawn next uses the caller's coordinates again.
                    g.TranslateTransform(-(bounds.X + 28), -(bounds.Y + (bounds.Height / 2 - 1)));
                }

                // Draw expand 
                Global.DrawImage(
                    g,
                    Resources.Expand,
                    new Rectangle(bounds.X + bounds.Width - 38, bounds.Y + 23, Resources.Expand.Width, Resources.Expand.Height),
                    foreColor,
                    alpha,
                    0,
                    0
                    );
            }
            catch (Exception error)
            {
                // Log event
                Global.LogEvent(this.GetType(), error, false, true, true);
            }
        }

        /// <summary>
        /// Draws a soft black shadow that extends well past the button, only when the same
        /// background test as Draw yields a colour with non-zero alpha.
        /// </summary>
        public override void DrawShadow(Graphics g, Point offset)
        {
            try
            {
                // Check visible 
                if (this.Visible == false || this.Bounds.IsEmpty == true)
                {
                    return;
                }

                // Initialize
                Single alpha = 0.66F;
                // Enabled with DrawBackground keeps opaque white. Disabled with DrawBackground
                // uses BackColor with an alpha from Universal.Percent of 0.33. Without
                // DrawBackground the colour is transparent and no shadow is drawn.
                Color backColor = Color.White;

                // Copy bounds 
                Rectangle bounds = new Rectangle(this.Bounds.X + offset.X, this.Bounds.Y + offset.Y, this.Bounds.Width, this.Bounds.Height);

                // Check draw background
                if (this.DrawBackground == false)
                {
                    backColor = Color.Transparent;
                }

                // Check disabled
                if (this.Enabled == false)
                {
                    // Update draw variables
                    alpha = 0.33F;

                    // Check draw background
                    if (this.DrawBackground == true)
                    {
                        backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(alpha, 1, 255, "")), BackColor);
                    }
                    else
                    {
                        // The shadow rectangle reaches 80 pixels left and right, 25 above and 30
                        // below. A 200x64 button at (10,10) with zero offset gives
                        // (-70,-15,360,119), filled from black at alpha 12.
                        backColor = Color.Transparent;
                    }
                }

                // Check back color
                if (backColor.A > 0)
                {
                    // Draw shadow
                    Global.DrawShadow(g, new RectangleF(bounds.X - 80, bounds.Y - 25, bounds.Width + 160, bounds.Height + 55), Color.FromArgb(12, Color.Black), 20);
                }
            }
            catch (Exception error)
            {
                // Log event
                Global.LogEvent(this.GetType(), error, false, true, true);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Each tick adds 30 degrees and wraps to 0 at 360, then repaints. Because Draw reads
        /// p_Angle, the image turns one step per tick.
        /// </summary>
        private void p_Timer_Tick(object sender, EventArgs e)
        {
            // Update angle
            p_Angle = p_Angle + 30;

            // Check angle
            if (p_Angle >= 360)
            {
                // Reset angle
                p_Angle = 0;
            }

            // Invalidate
            this.Invalidate();
        }

        #endregion

    }

}
