using System;
using System.Drawing;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// One trusted network row on the auto-connect screen of a VirtualCategoryPanel. Rows are
    /// stacked from y 490, below the "Trusted networks" label, in the order of the panel's
    /// Networks list, each Height (60) pixels apart. A row shows the network icon and name, and
    /// a remove sign while the pointer is over it; the UI asks whether to remove the network when
    /// the row is clicked.
    /// </summary>
    public class VirtualNetwork : VirtualItem
    {
        #region Fields

        /// <summary>
        /// Where the first row starts in the panel. The UI puts its add-network link at this y
        /// plus the summed row heights.
        /// </summary>
        private const int Top = 490;

        private string p_Name;

        #endregion Fields

        #region Constructors

        public VirtualNetwork(string name)
            : base()
        {
            try
            {
                p_Name = name;

                // A 50-pixel card and a 10-pixel gap, the same rhythm as the option rows above.
                Height = 60;
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true);
            }
        }

        #endregion Constructors

        #region Properties

        public string Name
        {
            get
            {
                return p_Name;
            }
        }

        #endregion Properties

        #region Methods

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (Owner == null)
                {
                    return;
                }

                VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
                if (owner != null)
                {
                    Rectangle b = GetBounds();
                    // The card lines up with the option rows: 20 pixels in from the left and the
                    // same right margin, so a 600-pixel panel gives 564 pixels.
                    RectangleF card = new RectangleF(offset.X + b.X + 20, offset.Y + b.Y, b.Width - 36, b.Height - 10);
                    Color backColor = Color.White;
                    Color textColor = Color.Black;
                    Color iconColor = Global.LabelColor;
                    float alpha = 1;

                    if (!Enabled)
                    {
                        textColor = Global.DisabledColor;
                        iconColor = Global.DisabledColor;
                        alpha = 0.25f;
                    }
                    else if (IsMouseDown)
                    {
                        backColor = Global.Darken(Global.InfoColor, 5);
                    }
                    else if (IsMouseOver)
                    {
                        backColor = Global.InfoColor;
                    }

                    Global.DrawShadow(g, new RectangleF(card.X - 20, card.Y - 20, card.Width + 40, card.Height + 40), Color.FromArgb(10, Color.Black), 20);

                    using (SolidBrush brush = new SolidBrush(backColor))
                    {
                        Global.FillRoundedRectangle(g, card, brush, 28);
                    }

                    Global.DrawImage(g, Resources.Network, new Rectangle((int)card.X + 18, (int)card.Y + 13, 24, 24), iconColor, alpha, 0, 0);

                    Global.DrawString(g, p_Name, Font, textColor, new Rectangle((int)card.X + 60, (int)card.Y, (int)card.Width - 110, (int)card.Height), StringAlignment.Near, StringAlignment.Center, true, true, false);

                    if (Enabled && (IsMouseOver || IsMouseDown))
                    {
                        Global.DrawImage(g, Resources.Remove, new Rectangle((int)(card.X + card.Width) - 40, (int)card.Y + 16, 18, 18), Global.ErrorTextColor, 1, 0, 0);
                    }
                }
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true);
            }
        }

        /// <summary>
        /// The row's slot in panel coordinates: x 0 and the panel's width, y from 490 down past
        /// every network before it in the owner's Networks list.
        /// </summary>
        public override Rectangle GetBounds()
        {
            int y = Top;
            int width = 0;

            VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
            if (owner != null)
            {
                foreach (VirtualItem item in owner.Networks)
                {
                    if (item.Equals(this))
                    {
                        break;
                    }

                    y += item.Height;
                }

                width = owner.Width;
            }

            return new Rectangle(0, y, width, Height);
        }

        /// <summary>
        /// A disabled panel blocks the row, as it does its categories.
        /// </summary>
        public override bool HitTest(MouseEventArgs e)
        {
            VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
            if (owner != null && !owner.Enabled)
            {
                return false;
            }

            return base.HitTest(e);
        }

        /// <summary>
        /// Repaints the owning panel. On Linux the panel is also updated straight away.
        /// </summary>
        public override void Invalidate()
        {
            VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
            if (owner != null)
            {
                owner.Invalidate();

                if (Platform.IsLinux)
                {
                    owner.Update();
                }
            }
        }

        /// <summary>
        /// The name is drawn in the same 16-pixel font as the option rows.
        /// </summary>
        public override void UpdateFonts()
        {
            try
            {
                Font = new Font(Global.InterBold, 16, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true);
            }
        }

        #endregion Methods
    }
}
