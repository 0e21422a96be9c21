using System;
using System.Drawing;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// A thin rounded track in BackColor with a filled part in ForeColor whose length is Value
    /// out of Maximum.
    /// </summary>
    public class VirtualProgressBar : VirtualControl
    {
        #region Fields

        private int p_Maximum;
        private int p_Value;

        #endregion Fields

        #region Constructors

        public VirtualProgressBar()
            : base()
        {
            try
            {
                p_Maximum = 100;
                p_Value = 0;
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Properties

        public int Maximum
        {
            get
            {
                return p_Maximum;
            }
            set
            {
                if (!p_Maximum.Equals(value))
                {
                    p_Maximum = value;
                    Invalidate();
                }
            }
        }

        public int Value
        {
            get
            {
                return p_Value;
            }
            set
            {
                if (!p_Value.Equals(value))
                {
                    p_Value = value;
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

                RectangleF track = new RectangleF(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width - 1, Bounds.Height - 1);
                // A round end needs a radius as large as the bar is high.
                float radius = Bounds.Height;
                float fraction = 0;

                // With no maximum, or a value outside 0 to Maximum, the bar shows empty or full.
                if (p_Maximum > 0)
                {
                    fraction = Math.Max(0f, Math.Min(1f, (float)p_Value / p_Maximum));
                }

                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    Global.FillRoundedRectangle(g, track, brush, radius);
                }

                if (fraction > 0)
                {
                    RectangleF fill = new RectangleF(track.X, track.Y, Math.Max(track.Height, track.Width * fraction), track.Height);

                    using (SolidBrush brush = new SolidBrush(Enabled ? ForeColor : DisabledColor))
                    {
                        Global.FillRoundedRectangle(g, fill, brush, radius);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        #endregion Methods
    }
}
