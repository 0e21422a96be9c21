using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// A drop-down menu of VirtualMenuItems. It is docked over the whole UI, so while it shows
    /// every click lands on it: a click on an item runs that item and any click closes the menu.
    /// Show(position) places the menu's top-right corner at position, in UI coordinates, and
    /// fades it in. The items lie under the category panel's area of the UI, and each item paints
    /// itself with x in that panel's coordinates (VirtualMenuItem.Draw), so the menu shifts them
    /// by the panel's x.
    /// </summary>
    public class VirtualPopupMenu : VirtualPanel
    {
        #region Fields

        private Bitmap p_BackgroundImage;
        private VirtualItemCollection p_MenuItems;
        private int p_ItemsOffsetX;
        private Point p_Position;
        private bool p_RoundLeftCorner;
        private bool p_RoundRightCorner;
        private int p_Width;

        #endregion Fields

        #region Constructors

        public VirtualPopupMenu()
            : base()
        {
            try
            {
                p_BackgroundImage = null;
                // Items get this menu as their owner, which is how they find its colours, alpha
                // and position.
                p_MenuItems = new VirtualItemCollection(this);
                p_ItemsOffsetX = 0;
                p_Position = new Point();
                p_RoundLeftCorner = false;
                p_RoundRightCorner = false;
                p_Width = 200;
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Properties

        public VirtualItemCollection MenuItems
        {
            get
            {
                return p_MenuItems;
            }
        }

        /// <summary>
        /// The menu's top-right corner in UI coordinates, as given to Show.
        /// </summary>
        public Point Position
        {
            get
            {
                return p_Position;
            }
        }

        /// <summary>
        /// Keeps the top-left corner of the first item round.
        /// </summary>
        public bool RoundLeftCorner
        {
            get
            {
                return p_RoundLeftCorner;
            }
            set
            {
                if (!p_RoundLeftCorner.Equals(value))
                {
                    p_RoundLeftCorner = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Keeps the top-right corners of the items round.
        /// </summary>
        public bool RoundRightCorner
        {
            get
            {
                return p_RoundRightCorner;
            }
            set
            {
                if (!p_RoundRightCorner.Equals(value))
                {
                    p_RoundRightCorner = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The width of the menu's items. The control itself is docked and fills the UI, so this
        /// hides the control's Width.
        /// </summary>
        [Browsable(false)]
        public new int Width
        {
            get
            {
                return p_Width;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Paints the picture of the UI taken by Show, then a shadow and the items on top.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Alpha.Equals(0) || Bounds.IsEmpty)
                {
                    return;
                }

                Global.AdjustGraphicsParams(g);

                if (p_BackgroundImage != null)
                {
                    g.DrawImage(p_BackgroundImage, offset.X, offset.Y, p_BackgroundImage.Width, p_BackgroundImage.Height);
                }

                if (p_MenuItems.Count > 0)
                {
                    int height = 0;

                    foreach (VirtualItem item in p_MenuItems)
                    {
                        height += item.Height;
                    }

                    Global.DrawShadow(g, new RectangleF(offset.X + p_Position.X - p_Width - 10, offset.Y + p_Position.Y - 5, p_Width + 20, height + 20), Color.FromArgb(Convert.ToInt32(60 * Alpha), Color.Black), 20);
                }

                // The items paint at their x less the category panel's x (see
                // VirtualMenuItem.Draw), so that x is added back here.
                g.TranslateTransform(offset.X + p_ItemsOffsetX, offset.Y);

                try
                {
                    foreach (VirtualItem item in p_MenuItems)
                    {
                        item.Draw(g, new Point());
                    }
                }
                finally
                {
                    g.TranslateTransform(-(offset.X + p_ItemsOffsetX), -offset.Y);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Opens the menu with its top-right corner at position, in the coordinates of the UI it
        /// covers.
        /// </summary>
        public void Show(Point position)
        {
            try
            {
                p_Position = position;

                // Items stay unhovered from an earlier opening until the pointer moves again.
                MouseEventArgs none = new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1);
                foreach (VirtualItem item in p_MenuItems)
                {
                    item.MouseLeaveProc(none);
                }

                TakeBackground();

                Show(true);
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "Show");
            }
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseBackground();

            base.Dispose(disposing);
        }

        protected override void OnHidden(EventArgs e)
        {
            ReleaseBackground();

            base.OnHidden(e);
        }

        /// <summary>
        /// The click goes to the items first, then closes the menu wherever it landed.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            try
            {
                for (int i = p_MenuItems.Count - 1; i >= 0; i--)
                {
                    if (p_MenuItems[i].MouseClickProc(e))
                    {
                        break;
                    }
                }

                Hide();
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseClick");
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                for (int i = p_MenuItems.Count - 1; i >= 0; i--)
                {
                    if (p_MenuItems[i].MouseDownProc(e))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseDown");
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                MouseEventArgs none = new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1);

                for (int i = p_MenuItems.Count - 1; i >= 0; i--)
                {
                    p_MenuItems[i].MouseLeaveProc(none);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseLeave");
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                for (int i = 0; i < p_MenuItems.Count; i++)
                {
                    p_MenuItems[i].MouseLeaveProc(e);
                }

                for (int i = p_MenuItems.Count - 1; i >= 0; i--)
                {
                    if (p_MenuItems[i].MouseMoveProc(e))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseMove");
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                for (int i = p_MenuItems.Count - 1; i >= 0; i--)
                {
                    if (p_MenuItems[i].MouseUpProc(e))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "OnMouseUp");
            }
        }

        /// <summary>
        /// Escape closes the menu.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Escape)
            {
                Hide();
                return;
            }

            base.OnKeyPress(e);
        }

        private void ReleaseBackground()
        {
            if (p_BackgroundImage != null)
            {
                p_BackgroundImage.Dispose();
                p_BackgroundImage = null;
            }
        }

        /// <summary>
        /// Takes a picture of what the menu will cover: the UI, its ID cards and its category
        /// panels, the way VirtualDialog.Show does. The items are drawn shifted by the x of the
        /// first category panel found.
        /// </summary>
        private void TakeBackground()
        {
            ReleaseBackground();

            p_ItemsOffsetX = 0;

            // The menu fills its parent, but while it is still hidden it may not have been laid
            // out yet, so the parent's size is used.
            if (Parent == null || Parent.ClientSize.Width <= 0 || Parent.ClientSize.Height <= 0)
            {
                return;
            }

            Point origin = new Point();
            bool itemsOrigin = false;

            p_BackgroundImage = new Bitmap(Parent.ClientSize.Width, Parent.ClientSize.Height);

            using (Graphics backGraph = Graphics.FromImage(p_BackgroundImage))
            {
                Global.AdjustGraphicsParams(backGraph);

                VirtualUserControl virtualUserControl = Parent as VirtualUserControl;
                if (virtualUserControl != null && virtualUserControl.Visible)
                {
                    virtualUserControl.Draw(backGraph, origin);
                }

                // Controls are listed front to back, so they are painted from the last to the
                // first.
                for (int i = Parent.Controls.Count - 1; i >= 0; i--)
                {
                    Control parentControl = Parent.Controls[i];

                    if (parentControl == this || !parentControl.Visible)
                    {
                        continue;
                    }

                    VirtualIDCard parentIDCard = parentControl as VirtualIDCard;
                    if (parentIDCard != null)
                    {
                        parentIDCard.Draw(backGraph, origin, true);
                    }

                    VirtualCategoryPanel parentCategoryPanel = parentControl as VirtualCategoryPanel;
                    if (parentCategoryPanel != null && parentCategoryPanel.Width > 0 && parentCategoryPanel.Height > 0)
                    {
                        Rectangle panelBounds = new Rectangle(0, 0, parentCategoryPanel.Width, parentCategoryPanel.Height);

                        if (!itemsOrigin)
                        {
                            p_ItemsOffsetX = parentCategoryPanel.Left;
                            itemsOrigin = true;
                        }

                        using (BufferedGraphics bufferedGraph = BufferedGraphicsManager.Current.Allocate(backGraph, panelBounds))
                        {
                            using (Bitmap panelGraph = new Bitmap(panelBounds.Width, panelBounds.Height, bufferedGraph.Graphics))
                            {
                                using (Graphics panelG = Graphics.FromImage(panelGraph))
                                {
                                    Global.AdjustGraphicsParams(bufferedGraph.Graphics);

                                    parentCategoryPanel.Draw(bufferedGraph.Graphics, origin, false);

                                    bufferedGraph.Render(panelG);

                                    Global.DrawImage(backGraph, panelGraph, new Rectangle(parentCategoryPanel.Left, parentCategoryPanel.Top, panelBounds.Width, panelBounds.Height), Color.White, 1, panelBounds.Width, panelBounds.Height);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Methods
    }
}
