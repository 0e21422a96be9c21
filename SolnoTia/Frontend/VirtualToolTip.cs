using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// A rounded hint box with centred text and a small arrow on one side pointing at the control
    /// it describes. The callers place it 10 pixels away from that control, and the arrow fills
    /// that gap. It only shows: it never takes mouse input, so it does not cover the controls
    /// under it.
    /// </summary>
    public class VirtualToolTip : VirtualControl
    {
        #region Fields

        /// <summary>
        /// How far the arrow reaches out of the box, inside the 10-pixel gap to the target.
        /// </summary>
        private const int ArrowSize = 8;

        private ArrowStyles p_ArrowStyle;
        private Color p_BorderColor;

        #endregion Fields

        #region Constructors

        public VirtualToolTip()
            : base()
        {
            try
            {
                // Left is the default: the tip sits right of its target and points left.
                p_ArrowStyle = ArrowStyles.Left;
                p_BorderColor = Color.Transparent;

                Clickable = false;
                Focusable = false;
                // The arrow is drawn outside the bounds, so the repainted area is grown to hold
                // it.
                Padding = new Padding(ArrowSize + 2);
                // Hidden until a hover handler shows it.
                Visible = false;
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Properties

        public ArrowStyles ArrowStyle
        {
            get
            {
                return p_ArrowStyle;
            }
            set
            {
                if (!p_ArrowStyle.Equals(value))
                {
                    p_ArrowStyle = value;
                    Invalidate();
                }
            }
        }

        public Color BorderColor
        {
            get
            {
                return p_BorderColor;
            }
            set
            {
                if (!p_BorderColor.Equals(value))
                {
                    p_BorderColor = value;
                    Invalidate();
                }
            }
        }

        #endregion Properties

        #region Methods

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Bounds.IsEmpty)
                {
                    return;
                }

                float radius = 14;
                Rectangle b = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, Bounds.Height);
                RectangleF body = new RectangleF(b.X, b.Y, b.Width - 1, b.Height - 1);
                PointF[] arrow;

                // The arrow's base lies one pixel inside the box so its fill covers the border
                // there and the outline runs on round the arrow.
                switch (p_ArrowStyle)
                {
                    case ArrowStyles.Right:
                        arrow = new PointF[] {
                            new PointF(body.Right - 1, body.Y + body.Height / 2 - ArrowSize),
                            new PointF(body.Right + ArrowSize, body.Y + body.Height / 2),
                            new PointF(body.Right - 1, body.Y + body.Height / 2 + ArrowSize) };
                        break;
                    case ArrowStyles.Top:
                        arrow = new PointF[] {
                            new PointF(body.X + body.Width / 2 - ArrowSize, body.Y + 1),
                            new PointF(body.X + body.Width / 2, body.Y - ArrowSize),
                            new PointF(body.X + body.Width / 2 + ArrowSize, body.Y + 1) };
                        break;
                    default:
                        arrow = new PointF[] {
                            new PointF(body.X + 1, body.Y + body.Height / 2 - ArrowSize),
                            new PointF(body.X - ArrowSize, body.Y + body.Height / 2),
                            new PointF(body.X + 1, body.Y + body.Height / 2 + ArrowSize) };
                        break;
                }

                Global.DrawShadow(g, new RectangleF(b.X - 10, b.Y - 5, b.Width + 20, b.Height + 15), Color.FromArgb(20, Color.Black), 20);

                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    Global.FillRoundedRectangle(g, body, brush, radius);
                }

                if (p_BorderColor.A > 0)
                {
                    using (Pen pen = new Pen(p_BorderColor))
                    {
                        Global.DrawRoundedRectangle(g, body, pen, radius);
                    }
                }

                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    g.FillPolygon(brush, arrow);
                }

                if (p_BorderColor.A > 0)
                {
                    using (Pen pen = new Pen(p_BorderColor))
                    {
                        g.DrawLines(pen, arrow);
                    }
                }

                if (!string.IsNullOrEmpty(Text))
                {
                    Global.DrawString(g, Text, Font, Enabled ? ForeColor : DisabledColor, new Rectangle(b.X, b.Y, b.Width - 1, b.Height - 1), StringAlignment.Center, StringAlignment.Center, true, true, false);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// A tip is never an input target, so moves and clicks over it reach the controls below.
        /// </summary>
        public override bool HitTest(MouseEventArgs e)
        {
            return false;
        }

        #endregion Methods
    }
}
