/*
 * Draws a status icon selected by an IconTypes value, given at construction and changeable through
 * IconType, which raises IconTypeChanged only when the value actually differs. Draw runs in two
 * passes. First it picks a background color, an inner-ellipse color and a one-character glyph for
 * the current type, then paints whatever is not fully transparent. If no glyph was chosen, it
 * draws a bitmap resource for the type instead. Coordinates come from Bounds shifted by the offset
 * the caller passes in, and paint errors are logged rather than thrown.
 */
namespace SolnoTia.Frontend
{
    using System;
    using System.Drawing;
    using SolnoTia.Backend;

    /// <summary>
    /// Represents a custom control that displays other icons
    /// </summary>
    public class VirtualIcon : VirtualControl
    {
        /// <summary>
        /// Underlying object
        /// </summary>
        IconTypes p_IconType;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualIcon" />class
        /// </summary>
        public VirtualIcon(IconTypes iconType)
        {
            try
            {
                p_IconType = iconType;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Occurs when the <see cref="IconType" /> property is changed.
        /// </summary>
        public event EventHandler IconTypeChanged;

        /// <summary>
        /// Gets or sets the icon to shown
        /// </summary>
        public IconTypes IconType
        {
            get { return p_IconType; }
            set
            {
                // Assigning the current value again does nothing and raises no event.
                if (!p_IconType.Equals(value))
                {
                    p_IconType = value;
                    OnIconTypeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Draws the <see cref="VirtualIcon" />
        /// </summary>
        /// <param name="g">
        /// <see cref="Graphics" /> used to paint
        /// </param>
        /// <param name="offset">
        /// <see cref="Point" /> to paint the object.
        /// </param>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Bounds.IsEmpty)
                    return;

                // Gives a corner value of 14 (28 / 2) for FillRoundedRectangle.
                var curveAngle = Convert.ToSingle(28) / 2f;
                var text = string.Empty;
                var backgroundColor = BackColor;
                var textColor = ForeColor;
                var pathToDraw = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);

                // Types without a case here keep BackColor, ForeColor and an empty glyph. AppLogo,
                // Expired and ExcludedIPs make both colors transparent, so the fill and ellipse
                // steps below are skipped and only their bitmap appears.
                switch (p_IconType)
                {
                    case IconTypes.AppLogo:
                        backgroundColor = Color.Transparent;
                        textColor = Color.Transparent;
                        text = string.Empty;
                        break;

                    case IconTypes.Expired:
                        backgroundColor = Color.Transparent;
                        textColor = Color.Transparent;
                        text = string.Empty;
                        break;

                    case IconTypes.ExcludedIPs:
                        backgroundColor = Color.Transparent;
                        textColor = Color.Transparent;
                        text = string.Empty;
                        break;

                    case IconTypes.Error:
                        backgroundColor = Global.ErrorColor;
                        textColor = Global.ErrorTextColor;
                        text = "X";
                        break;

                    case IconTypes.Exclamation:
                        backgroundColor = Global.AntivirusColor;
                        textColor = Global.AntivirusTextColor;
                        text = "!";
                        break;

                    case IconTypes.Information:
                        backgroundColor = Global.InfoColor;
                        textColor = Global.InfoTextColor;
                        text = "i";
                        break;

                    case IconTypes.Question:
                        backgroundColor = Global.InfoColor;
                        textColor = Global.InfoTextColor;
                        text = "?";
                        break;

                    case IconTypes.Antivirus:
                        backgroundColor = Global.AntivirusTextColor;
                        textColor = Global.AntivirusTextColor;
                        text = string.Empty;
                        break;
                }

                // A zero alpha skips the fill entirely. Width and height minus one keep the
                // rounded shape inside the bounds.
                if (backgroundColor.A > 0)
                {
                    using (var backgroundBrush = new SolidBrush(backgroundColor))
                        Global.FillRoundedRectangle(g, new Rectangle(pathToDraw.X, pathToDraw.Y, pathToDraw.Width - 1, pathToDraw.Height - 1), backgroundBrush, curveAngle);
                }

                // For Antivirus, the background and the ellipse both use AntivirusTextColor, so
                // the ellipse has the same color as the fill beneath it.
                if (textColor.A > 0)
                {
                    using (var levelBrush = new SolidBrush(textColor))
                    {
                        // The inset depends on height: below 40 pixels the margin is 5, otherwise
                        // 15. For example, a 30x30 icon gets a 19x19 ellipse at +5, and a 48x48
                        // icon gets a 17x17 ellipse at +15.
                        if (pathToDraw.Height < 40)
                            g.FillEllipse(levelBrush, pathToDraw.X + 5, pathToDraw.Y + 5, pathToDraw.Width - 11, pathToDraw.Height - 11);
                        else
                            g.FillEllipse(levelBrush, pathToDraw.X + 15, pathToDraw.Y + 15, pathToDraw.Width - 31, pathToDraw.Height - 31);
                    }
                }

                // Glyph types draw white text centered within a 4-pixel inset and no bitmap. Types
                // with neither a glyph nor a case in the inner switch draw nothing further.
                if (!string.IsNullOrEmpty(text))
                    Global.DrawString(g, text, Font, Color.White, new Rectangle(pathToDraw.X + 4, pathToDraw.Y + 4, pathToDraw.Width - 9, pathToDraw.Height - 9), StringAlignment.Center, StringAlignment.Center);
                else
                {
                    switch (p_IconType)
                    {
                        case IconTypes.AppLogo:
                            g.DrawImage(Properties.Resources.AppLogo, pathToDraw.X, pathToDraw.Y, pathToDraw.Width - 1, pathToDraw.Height - 1);
                            break;

                        case IconTypes.Expired:
                            g.DrawImage(Properties.Resources.ExpiredIcon, pathToDraw.X, pathToDraw.Y, pathToDraw.Width - 1, pathToDraw.Height - 1);
                            break;

                        case IconTypes.ExcludedIPs:
                            g.DrawImage(Properties.Resources.ExcludedIPs, pathToDraw.X, pathToDraw.Y, pathToDraw.Width - 1, pathToDraw.Height - 1);
                            break;

                        case IconTypes.Antivirus:
                            // This branch tests width, while the ellipse above tests height. For
                            // example, a 48-wide icon draws the image at +10 sized 27, and a
                            // 32-wide icon draws it at +4 sized 23.
                            if (pathToDraw.Width > 36)
                                g.DrawImage(Properties.Resources.Antivirus, pathToDraw.X + 10, pathToDraw.Y + 10, pathToDraw.Width - 21, pathToDraw.Height - 21);
                            else
                                g.DrawImage(Properties.Resources.Antivirus, pathToDraw.X + 4, pathToDraw.Y + 4, pathToDraw.Width - 9, pathToDraw.Height - 9);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so Draw returns normally.
                Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Raises the <see cref="IconTypeChanged" /> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="EventArgs" /> object containing the event data.
        /// </param>
        protected virtual void OnIconTypeChanged(EventArgs e)
        {
            // The event is raised only when there is at least one subscriber.
            if (IconTypeChanged != null)
                IconTypeChanged(this, e);
        }
    }
}
