using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// A real window that hosts windowless VirtualControls. It paints them through their Draw in
    /// list order, so later controls cover earlier ones, and passes mouse and key input to their
    /// *Proc methods from the last to the first, so the control drawn on top is asked first. The
    /// control's own event is raised only when no virtual control takes the input.
    /// </summary>
    public class VirtualUserControl : UserControl
    {
        #region Fields

        private Point p_MousePoint;
        private VirtualControlCollection p_VirtualControls;

        #endregion Fields

        #region Constructors

        public VirtualUserControl()
            : base()
        {
            try
            {
                // Painting is done in OnPaint into an off-screen buffer, so the many small
                // invalidations of the virtual controls do not flicker.
                this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
                this.DoubleBuffered = true;

                // (-1, -1) means the pointer is not over the control.
                p_MousePoint = new Point(-1, -1);

                // Controls added here get this control as their owner, which is how their
                // Invalidate, Focused, BringToFront and HitTest find their host.
                p_VirtualControls = new VirtualControlCollection(this);
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Declared with new because Control.Focused has no setter. Setting true takes the input
        /// focus, which is what a virtual control does to its host when it is pressed.
        /// </summary>
        public new bool Focused
        {
            get
            {
                return base.Focused;
            }
            set
            {
                if (value && !base.Focused)
                {
                    this.Focus();
                }
            }
        }

        /// <summary>
        /// The last pointer position over the control in client coordinates, or (-1, -1) once
        /// the pointer has left it.
        /// </summary>
        public Point MousePoint
        {
            get
            {
                return p_MousePoint;
            }
            set
            {
                p_MousePoint = value;
            }
        }

        public VirtualControlCollection VirtualControls
        {
            get
            {
                return p_VirtualControls;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Paints the background and every virtual control. Derived hosts (the UI, the panels and
        /// the dialogs) override this with their own layout; the offset is added to the bounds of
        /// each control.
        /// </summary>
        public virtual void Draw(Graphics g, Point offset)
        {
            try
            {
                Global.AdjustGraphicsParams(g);

                if (this.BackColor.A > 0)
                {
                    g.Clear(this.BackColor);
                }

                foreach (VirtualControl control in p_VirtualControls)
                {
                    control.Draw(g, offset);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Invalidates the control and, when update is set, paints the invalid area at once
        /// instead of on a later paint cycle.
        /// </summary>
        public void Invalidate(bool invalidateChildren, bool update)
        {
            base.Invalidate(invalidateChildren);

            if (update)
            {
                this.Update();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Virtual controls hold client coordinates, the same ones the mouse events carry, so
            // they are drawn with no offset.
            Draw(e.Graphics, new Point(0, 0));

            base.OnPaint(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!ToVirtualControls(control => control.KeyDownProc(e), "OnKeyDown"))
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!ToVirtualControls(control => control.KeyPressProc(e), "OnKeyPress"))
            {
                base.OnKeyPress(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (!ToVirtualControls(control => control.KeyUpProc(e), "OnKeyUp"))
            {
                base.OnKeyUp(e);
            }
        }

        /// <summary>
        /// WinForms raises the click before MouseUp, so a control pressed earlier still holds its
        /// press flag here, which MouseClickProc requires.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (!ToVirtualControls(control => control.MouseClickProc(e), "OnMouseClick"))
            {
                base.OnMouseClick(e);
            }
        }

        /// <summary>
        /// A second quick click arrives as a double click instead of a click. The virtual
        /// controls know no double click, so it is passed to them as a click.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (!ToVirtualControls(control => control.MouseClickProc(e), "OnMouseClick"))
            {
                base.OnMouseDoubleClick(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!ToVirtualControls(control => control.MouseDownProc(e), "OnMouseDown"))
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// The pointer left the window: every control gets a leave at (-1, -1), which lies
        /// outside all of them, so hover and press states are cleared.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            bool handled = false;

            p_MousePoint = new Point(-1, -1);

            try
            {
                MouseEventArgs args = new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1);

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--)
                {
                    if (p_VirtualControls[i].MouseLeaveProc(args))
                    {
                        handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseLeave");
            }

            if (!handled)
            {
                base.OnMouseLeave(e);
            }
        }

        /// <summary>
        /// Every control first gets a leave, so the one the pointer moved off drops its hover,
        /// then the move goes to the controls from the top down until one takes it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool handled = false;

            p_MousePoint = e.Location;

            try
            {
                for (int i = 0; i < p_VirtualControls.Count; i++)
                {
                    p_VirtualControls[i].MouseLeaveProc(e);
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--)
                {
                    if (p_VirtualControls[i].MouseMoveProc(e))
                    {
                        handled = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseMove");
            }

            if (!handled)
            {
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!ToVirtualControls(control => control.MouseUpProc(e), "OnMouseUp"))
            {
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// Only the focused control takes the wheel. Otherwise the base scrolls the control.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!ToVirtualControls(control => control.MouseWheelProc(e), "OnMouseWheel"))
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Passes input to the controls from the top down until one takes it.
        /// </summary>
        private bool ToVirtualControls(Func<VirtualControl, bool> proc, string methodName)
        {
            try
            {
                for (int i = p_VirtualControls.Count - 1; i >= 0; i--)
                {
                    if (proc(p_VirtualControls[i]))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, methodName);
            }

            return false;
        }

        #endregion Methods
    }
}
