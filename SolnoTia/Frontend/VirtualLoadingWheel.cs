/*
 * Draws a spinner made of two images rotated in opposite directions around the centre of the
 * control's bounds. A Windows Forms timer runs only while the control is visible. Each 70 ms tick
 * moves both angles 45 degrees, raises NewFrame and invalidates, so Draw repaints. Draw reverses
 * every translate and rotate it applies to the shared Graphics.
 */
using System;
using System.Drawing;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    public class VirtualLoadingWheel : SolnoTia.Frontend.VirtualControl
    {
        public VirtualLoadingWheel()
            : base()
        {
            try
            {
                p_Angle = 0;
                p_SmallAngle = 360;
                p_SmallImage = null;
                p_Timer = new System.Windows.Forms.Timer();
                // At 45 degrees per tick, eight 70 ms ticks make one full turn, about 560 ms per
                // revolution.
                p_Timer.Interval = 70;
                p_Timer.Tick += new EventHandler(p_Timer_Tick);
            }
            catch { }
        }

        private float p_Angle;
        private float p_SmallAngle;
        private Bitmap p_SmallImage;
        private System.Windows.Forms.Timer p_Timer;

        public event EventHandler NewFrame;
        public event EventHandler SmallImageChanged;

        public Bitmap SmallImage
        {
            get { return p_SmallImage; }
            set
            {
                // The assignment is skipped only when a current image exists and equals the new
                // value.
                if ((p_SmallImage == null || p_SmallImage.Equals(value) == false))
                {
                    p_SmallImage = value;
                    Invalidate();
                    OnSmallImageChanged(EventArgs.Empty);
                }
            }
        }

        public System.Windows.Forms.Timer Timer
        {
            get { return p_Timer; }
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (Visible == false || this.Bounds.IsEmpty == true) return;

                Rectangle offsetbounds = new Rectangle(this.Bounds.X + offset.X, this.Bounds.Y + offset.Y, this.Bounds.Width, this.Bounds.Height);

                // Integer halves centre the origin, e.g. width 31 at X 10 gives 25, and each image
                // is then drawn from minus half its own size.
                g.TranslateTransform(offsetbounds.X + offsetbounds.Width / 2, offsetbounds.Y + offsetbounds.Height / 2);

                g.RotateTransform(p_Angle);

                if (Image != null)
                {
                    g.DrawImage(Image, new Rectangle(-Image.Width / 2, -Image.Height / 2, Image.Width, Image.Height), 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel);
                }

                // Undoing each rotation before the next keeps the small image's angle absolute
                // instead of adding it to p_Angle.
                g.RotateTransform(-p_Angle);

                g.RotateTransform(p_SmallAngle);

                if (p_SmallImage != null)
                {
                    g.DrawImage(p_SmallImage, new Rectangle(-p_SmallImage.Width / 2, -p_SmallImage.Height / 2, p_SmallImage.Width, p_SmallImage.Height), 0, 0, p_SmallImage.Width, p_SmallImage.Height, GraphicsUnit.Pixel);
                }

                g.RotateTransform(-p_SmallAngle);

                // Reversing the translation hands the caller back the transform it passed in.
                g.TranslateTransform(-(offsetbounds.X + offsetbounds.Width / 2), -(offsetbounds.Y + offsetbounds.Height / 2));
            }
            catch (Exception e)
            {
                Global.LogEvent(this.GetType(), e, false, true, true);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible == true)
                p_Timer.Start();
            else
                p_Timer.Stop();

            Invalidate();

            base.OnVisibleChanged(e);
        }

        private void p_Timer_Tick(Object sender, EventArgs e)
        {
            p_Angle += 45;
            p_SmallAngle -= 45;

            // The main angle cycles 0, 45 up to 315, then 360 resets to 0, while the small angle
            // mirrors it from 360 down to 45, then 0 resets to 360.
            if (p_Angle >= 360)
                p_Angle = 0;

            if (p_SmallAngle <= 0)
                p_SmallAngle = 360;

            OnNewFrame(EventArgs.Empty);

            Invalidate();
        }

        protected virtual void OnNewFrame(EventArgs e)
        {
            if (NewFrame != null)
                NewFrame(this, e);
        }

        protected virtual void OnSmallImageChanged(EventArgs e)
        {
            if (SmallImageChanged != null)
                SmallImageChanged(this, e);
        }
    }
}
