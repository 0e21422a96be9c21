/*
 * Shows a drop-down list on top of a button: a fixed 60-pixel header and, while Pushed, one
 * 24-pixel row per item beneath it. A click toggles Pushed and calls UpdateBounds, which resizes
 * the control to cover the open list and repaints that area. A click that lands below the header
 * copies the hovered item into Text. OnMouseMove tracks the row under the pointer in
 * SelectedIndex, so SelectedIndex is the highlighted row while Text holds the committed choice,
 * which Draw marks with a check. Draw, OnMouseMove and UpdateBounds all rely on the same 60 and 24
 * pixel sizes.
 */
using System;
using System.Drawing;
using RensaRix;
using RensaRix.Shared;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public class VirtualComboBox : VirtualButton
    {
        private List<string> p_Items;
        private int p_SelectedIndex;

        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Returns a new array, so changes to it do not reach the internal list.
        /// </summary>
        public string[] Items { get { return p_Items.ToArray(); } }
        /// <summary>
        /// Guards only against an index past the end of the list and yields null then, for example
        /// index 0 on an empty list.
        /// </summary>
        public string SelectedItem { get { return p_Items.Count > p_SelectedIndex ? p_Items[p_SelectedIndex] : null; } }
        public int SelectedIndex
        {
            get { return p_SelectedIndex; }
            set
            {
                // Negative values are ignored; any other value is stored without checking it
                // against the item count, and SelectedIndexChanged is raised even when the index
                // is unchanged.
                if (value >= 0)
                {
                    p_SelectedIndex = value;
                    OnSelectedIndexChanged(EventArgs.Empty);
                }
            }
        }

        public VirtualComboBox() : base()
        {
            try
            {
                p_Items = new List<string>();
                p_SelectedIndex = 0;
            }
            catch { }
        }
        /// <summary>
        /// The given items are copied into a new list, and the selection starts at the first entry.
        /// </summary>
        public VirtualComboBox(string[] items) : base()
        {
            try
            {
                p_Items = new List<string>();
                p_Items.AddRange(items);
                p_SelectedIndex = 0;
            }
            catch { }
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                if (!Visible || Bounds.IsEmpty)
                    return;

                // The header rectangle is always 60 pixels high, regardless of Bounds.Height,
                // which grows to include the open list.
                float opacity = 1f;
                float cornerSize = 28;
                Color backgroundColor = Color.Transparent;
                Color borderColor = Color.Transparent;
                Color textColor = ForeColor;
                Rectangle rect = new Rectangle(Bounds.X + offset.X, Bounds.Y + offset.Y, Bounds.Width, 60);
                float arcSize = cornerSize / 2;

                // A background is painted only when DrawBackground is set and BackColor has some
                // alpha; otherwise the colours stay transparent unless the pressed state below
                // sets them.
                if (DrawBackground)
                {
                    if (BackColor.A > 0)
                    {
                        backgroundColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), BackColor);
                        borderColor = backgroundColor.Darken();
                    }
                }

                if (!Enabled)
                {
                    opacity = .33f;
                    if (DrawBackground)
                    {
                        backgroundColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), BackColor);
                        borderColor = backgroundColor.Darken();
                    }
                    else
                    {
                        backgroundColor = Color.Transparent;
                        borderColor = Color.Transparent;
                    }
                    textColor = DisabledColor;
                }
                else if (IsMouseDown)
                {
                    // Pressing darkens the background, border and text; hovering only lightens the
                    // text and leaves the background as set above.
                    opacity = 1f;
                    backgroundColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(opacity, 1f, 255f)), BackColor.Darken());
                    borderColor = backgroundColor.Darken();
                    textColor = ForeColor.Darken();
                }
                else if (IsMouseOver)
                {
                    opacity = 1f;
                    textColor = ForeColor.Lighten();
                }

                if (backgroundColor.A > 0)
                {
                    // Because && binds tighter than ||, the shadow shows while pressed, or while
                    // hovered with the list closed.
                    if (IsMouseDown || IsMouseOver && !Pushed)
                        Global.DrawShadow(g, new RectangleF(rect.X - 2, rect.Y, rect.Width + 4, rect.Height + 6), Color.Black, 20);

                    using (SolidBrush brush = new SolidBrush(backgroundColor))
                    {
                        Global.FillRoundedRectangle(g, new RectangleF(rect.X, rect.Y, rect.Width - 1, rect.Height - 1), brush, cornerSize);

                        // While open, a plain rectangle covers the lower rounded corners so that
                        // the header joins the list below it.
                        if (Pushed)
                            g.FillRectangle(brush, rect.X, rect.Y + rect.Height - arcSize - 1, rect.Width - 1, cornerSize);
                    }
                    // The white rounded square behind the expand or collapse arrow appears only
                    // while pressed, hovered or open.
                    if (IsMouseDown || IsMouseOver || Pushed)
                        Global.FillRoundedRectangle(g, new RectangleF(rect.X + rect.Width - 50, rect.Y + 10, 40, 40), Brushes.White, cornerSize / 2);
                }

                if (Pushed)
                    Global.DrawImage(g, Resources.Collapse, new Rectangle(rect.X + rect.Width - 38, rect.Y + 21,
                    Resources.Collapse.Width, Resources.Collapse.Height), textColor, opacity - .25f);
                else
                    Global.DrawImage(g, Resources.Expand, new Rectangle(rect.X + rect.Width - 38, rect.Y + 21,
                        Resources.Expand.Width, Resources.Expand.Height), textColor, opacity - .25f);

                if (Image != null)
                {
                    if (ScaleImage)
                    {
                        Global.DrawImage(g, Image, new Rectangle(rect.X + Padding.Left, rect.Y + Padding.Top,
                        rect.Width - Padding.Left - Padding.Right - 1, rect.Height - Padding.Top - Padding.Bottom - 1), textColor, opacity - .25f);
                    }
                    else
                    {
                        Global.DrawImage(g, Image, new Rectangle(
                        (rect.X + (rect.Width / 2)) - (Image.Width / 2),
                        (rect.Y + (rect.Height / 2)) - (Image.Height / 2),
                        Image.Width, Image.Height), textColor, opacity - .25f);
                    }
                }

                if (!string.IsNullOrEmpty(Text))
                {
                    Global.DrawString(g, Text, Font, textColor,
                        new Rectangle(rect.X + 16, rect.Y, rect.Width - 17, rect.Height - 1), Alignment, StringAlignment.Center);
                }

                if (Pushed)
                {
                    // i counts the items, t is the row offset below the header and h is the total
                    // list height; with 3 items h is 72, and rows start at rect.Y + 60, 84 and
                    // 108.
                    int i = 0, t = 0, h = 0;

                    foreach (string item in p_Items)
                        h += 24;

                    using (var linGrBrush = new LinearGradientBrush(new RectangleF(rect.X, rect.Y + rect.Height, rect.Width - 1, h), backgroundColor, borderColor, LinearGradientMode.Vertical))
                    {
                        // The shadow height is Bounds.Height minus the header, which equals the
                        // list height once UpdateBounds has resized the control.
                        Global.DrawShadow(g, new RectangleF(rect.X - 2, rect.Y + rect.Height + 4, rect.Width + 4, Bounds.Height - rect.Height + 6), Color.Black, 20);
                        Global.FillRoundedRectangle(g, new RectangleF(rect.X, rect.Y + rect.Height, rect.Width - 1, h), linGrBrush, cornerSize / 2);

                        foreach (string item in p_Items)
                        {
                            // The hovered row gets a DefaultButtonColor fill and white text. The
                            // row that matches Text, whether hovered or not, also gets a check
                            // mark at its left.
                            if (i.Equals(p_SelectedIndex))
                            {
                                using (SolidBrush brush = new SolidBrush(Global.DefaultButtonColor))
                                    Global.FillRoundedRectangle(g, new RectangleF(rect.X + 1, rect.Y + rect.Height + t, rect.Width - 2, 24), brush, cornerSize / 2);

                                if (item.Equals(Text))
                                    Global.DrawImage(g, Resources.Check, new Rectangle(rect.X + 10, rect.Y + rect.Height + t + 4,
                                        Resources.Check.Width, Resources.Check.Height), Color.White, opacity);

                                Global.DrawString(g, item, Font, Color.White, new Rectangle(
                                    rect.X + 30, rect.Y + rect.Height + t, rect.Width - 31, 24), Alignment, StringAlignment.Center);
                            }
                            else
                            {
                                if (item.Equals(Text))
                                    Global.DrawImage(g, Resources.Check, new Rectangle(rect.X + 10, rect.Y + rect.Height + t + 4,
                                        Resources.Check.Width, Resources.Check.Height), textColor, opacity);

                                Global.DrawString(g, item, Font, textColor, new Rectangle(
                                    rect.X + 30, rect.Y + rect.Height + t, rect.Width - 31, 24), Alignment, StringAlignment.Center);
                            }

                            i++; t += 24;
                        }
                    }
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }
        }

        // Events

        protected override void OnMouseClick(MouseEventArgs e)
        {
            Pushed = !Pushed;
            UpdateBounds();

            // Bounds is read after UpdateBounds and compared with the pointer directly, so e uses
            // the same coordinates as Bounds. A Y below the 60-pixel header means a row was
            // clicked, and the item taken is the one OnMouseMove last stored.
            if (e.Y > Bounds.Y + 60)
                Text = p_Items[SelectedIndex];

            base.OnMouseClick(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Pushed)
            {
                int i = 0;
                int o = p_SelectedIndex;
                int t = Bounds.Y + 60;

                foreach (string item in p_Items)
                {
                    // A row matches when the pointer lies within the control's width and between t
                    // and t + 24; with Bounds.Y 100, item 2 covers Y 208 to 231.
                    if (e.X >= Bounds.X && e.Y >= t)
                    {
                        if (e.X < Bounds.X + Bounds.Width && e.Y < t + 24)
                            SelectedIndex = i;
                    }

                    i++; t += 24;
                }

                // A repaint is requested only when the hovered row changed, compared with the
                // index saved before the loop.
                if (!o.Equals(p_SelectedIndex))
                    Invalidate();
            }
            base.OnMouseMove(e);
        }

        // Functions

        public void UpdateBounds()
        {
            try
            {
                // h is the new height: 60 when closed, plus 24 per item when open. s always covers
                // the full open list plus 10 pixels, so closing still repaints the area the list
                // occupied; with 4 items s is 166.
                int h = 60;
                int s = 70;

                if (Pushed)
                    foreach (string item in p_Items)
                        h += 24;

                foreach (string item in p_Items)
                    s += 24;

                SetBounds(Bounds.X, Bounds.Y, Bounds.Width, h);
                Invalidate(new Rectangle(Bounds.X - 1, Bounds.Y, Bounds.Width + 2, s));
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }
        }
        public void UpdateFonts()
        {

        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }
    }
}
