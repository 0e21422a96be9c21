using System;
using System.Collections.Generic;
using System.Drawing;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// A one-line label made of several runs of text, each in its own colour and font, drawn
    /// one after the other from the left edge and centred vertically in the bounds. A line
    /// longer than the bounds runs on past the right edge rather than being cut.
    /// </summary>
    public class VirtualRichLabel : VirtualControl
    {
        #region Fields

        private List<VirtualRichItem> p_Items;

        #endregion Fields

        #region Constructors

        public VirtualRichLabel()
            : base()
        {
            try
            {
                p_Items = new List<VirtualRichItem>();
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Methods

        public void Add(VirtualRichItem item)
        {
            p_Items.Add(item);
            Invalidate();
        }

        public void Clear()
        {
            p_Items.Clear();
            Invalidate();
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Bounds.IsEmpty)
                {
                    return;
                }

                float x = Bounds.X + offset.X;

                // Typographic layout with trailing spaces measured, so a run ending in a space
                // keeps that space before the next run.
                using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;

                    foreach (VirtualRichItem item in p_Items)
                    {
                        if (string.IsNullOrEmpty(item.Text))
                        {
                            continue;
                        }

                        Font font = item.Font ?? Font;
                        SizeF size = g.MeasureString(item.Text, font, new PointF(x, 0), format);
                        float y = Bounds.Y + offset.Y + (Bounds.Height - size.Height) / 2;

                        using (SolidBrush brush = new SolidBrush(Enabled ? item.Color : DisabledColor))
                        {
                            g.DrawString(item.Text, font, brush, new PointF(x, y), format);
                        }

                        x += size.Width;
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
