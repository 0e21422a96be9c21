/*
 * Draws one row of a VirtualPopupMenu and routes pointer and key input to it. The row has no
 * stored position: GetBounds derives it on every call from the menu's Position and Width and the
 * rows listed before it, and both Draw and HitTest use that rectangle. Each input procedure first
 * drops input while the owning menu is disabled, hidden or at zero Alpha. It then offers the event
 * to child controls from the end of the list, and only if none handles it updates IsMouseOver and
 * IsMouseDown and raises the matching event. Invalidate forwards the repaint to the owning menu.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Draw, HitTest, Invalidate and GetBounds all depend on Owner being a VirtualPopupMenu. With
    /// any other owner the bounds collapse to a zero-width rectangle at the origin, HitTest is
    /// always false, and Invalidate does nothing.
    /// </summary>
    public class VirtualMenuItem : VirtualItem
    {

        #region Members

        /// <summary>
        /// Backing store for Text. The constructor writes it directly, so no TextChanged is raised
        /// for the initial value.
        /// </summary>
        private String p_Text;

        #endregion

        #region Constructors

        /// <summary>
        /// Rows are 36 pixels high. GetBounds stacks rows using this item's Height for every row
        /// above it, so all rows of a menu are expected to share one height.
        /// </summary>
        public VirtualMenuItem(String text)
        {
            try
            {
                // Initialize members
                this.p_Text = text;

                // Initialize properties
                this.Height = 36;
            }
            catch
            {
            }
        }

        #endregion

        #region Properties

        public String Text
        {
            get
            {
                return p_Text;
            }
            set
            {
                // Assigns and raises TextChanged when the value differs from the current text, and
                // always when the current text is null or empty. So setting "" on an empty item
                // still raises the event. "Open" to "Open" does nothing, while "Open" to null
                // assigns and raises.
                if ((String.IsNullOrEmpty(this.p_Text) == true) || (this.p_Text.Equals(value) == false))
                {
                    // Update text
                    this.p_Text = value;

                    // Text changed event
                    OnTextChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Paints this row's gradient, icon and text, scaling every colour's alpha by the menu's
        /// Alpha. Nothing is painted unless the owner is a VirtualPopupMenu, and exceptions are
        /// logged rather than rethrown.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                // Check owner
                if (this.Owner == null)
                {
                    // Not parented
                    return;
                }

                // Verify
                VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                // GetBounds(396) moves the painted rectangle 396 pixels left of the one HitTest
                // checks with offset 0. drawBounds then trims one pixel from the width and half a
                // pixel from the height for the rounded fill.
                if (popupMenu != null)
                {
                    // Initialize variables
                    Rectangle bounds = GetBounds(396);
                    Color backColor = Color.Transparent;
                    Color gradientColor = Color.Transparent;
                    // Colours start transparent and are set only inside the loop, so with an empty
                    // MenuItems list the icon and text are drawn with transparent colours. A 36
                    // pixel row gets a 24x24 icon inset 6 pixels, and its text starts at x+36 with
                    // width w-43. Without an icon the text starts at x+6 with width w-13.
                    Color foreColor = Color.Transparent;

                    // Initialize bounds
                    RectangleF drawBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 0.5F);

                    // Initialize corner size
                    Single cornerSize = 28;
                    // Squares of half the corner size, 14 pixels, are filled over rounded corners
                    // to make them square. Top-left is squared for every row after the first, or
                    // when RoundLeftCorner is false. Top-right is squared only when
                    // RoundRightCorner is false. Both bottom corners are squared on every row
                    // except the last.
                    Single sharpCornerSize = cornerSize / 2;

                    // Initialize
                    Int32 colorAlphaOffset = 0;

                    // Check menu items
                    if (popupMenu.MenuItems.Count > 0)
                    {
                        // Loop list items
                        for (Int32 i = 0; i < popupMenu.MenuItems.Count; i++)
                        {
                            // Check item
                            if ((this.IsMouseDown == true) || (this.IsMouseOver == true))
                            {
                                // Set colors
                                backColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(popupMenu.Alpha, 1, 255, "")), Global.DefaultButtonColor);
                                // A hovered or pressed row gets a flat fill, since both gradient
                                // ends are DefaultButtonColor, and white text and icon.
                                gradientColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(popupMenu.Alpha, 1, 255, "")), Global.DefaultButtonColor);
                                foreColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(popupMenu.Alpha, 1, 255, "")), Color.White);
                            }
                            else
                            {
                                // Set colors
                                backColor = Global.Darken(Color.FromArgb(Convert.ToInt32(Universal.Percent(popupMenu.Alpha, 1, 255, "")), popupMenu.BackColor), colorAlphaOffset);
                                // At rest the fill darkens the menu BackColor by colorAlphaOffset
                                // at the top and by 4 more at the bottom. The offset is 4 times
                                // the row index, so the row at index 2 darkens by 8 and 12, and
                                // lower rows come out progressively darker.
                                gradientColor = Global.Darken(Color.FromArgb(Convert.ToInt32(Universal.Percent(popupMenu.Alpha, 1, 255, "")), popupMenu.BackColor), colorAlphaOffset + 4);
                                // foreColor does not depend on the index, so whatever value the
                                // last pass leaves is the one used for the icon and text.
                                foreColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(popupMenu.Alpha, 1, 255, "")), popupMenu.ForeColor);
                            }

                            // Increment
                            colorAlphaOffset = colorAlphaOffset + 4;

                            // Draw back color
                            if (popupMenu.MenuItems[i].Equals(this) == true)
                            {
                                // Initialize brush
                                using (LinearGradientBrush brush = new LinearGradientBrush(drawBounds, backColor, gradientColor, LinearGradientMode.Vertical))
                                {
                                    // Draw rounded rectangle
                                    Global.FillRoundedRectangle(g, drawBounds, brush, cornerSize);

                                    // Check index & sharp corners
                                    if ((i > 0) || (popupMenu.RoundLeftCorner == false))
                                    {
                                        // Draw top-left sharp corner
                                        g.FillRectangle(brush, bounds.X, bounds.Y, sharpCornerSize, sharpCornerSize);
                                    }
                                    if (popupMenu.RoundRightCorner == false)
                                    {
                                        // Draw top-right sharp corner
                                        g.FillRectangle(brush, bounds.X + bounds.Width - sharpCornerSize - 1, bounds.Y, sharpCornerSize, sharpCornerSize);
                                    }
                                    // Every row except the last squares both bottom corners, so
                                    // only the last row keeps rounded bottom corners.
                                    if (i < popupMenu.MenuItems.Count - 1)
                                    {
                                        // Draw bottom-left sharp corner
                                        g.FillRectangle(brush, bounds.X, bounds.Y + bounds.Height - sharpCornerSize - 0.5F, sharpCornerSize, sharpCornerSize);
                                    }
                                    if (i < popupMenu.MenuItems.Count - 1)
                                    {
                                        // Draw bottom-right sharp corner
                                        g.FillRectangle(brush, bounds.X + bounds.Width - sharpCornerSize - 1, bounds.Y + bounds.Height - sharpCornerSize - 0.5F, sharpCornerSize, sharpCornerSize);
                                    }
                                }
                            }
                        }
                    }
                    // Check icon
                    if (this.Icon != null)
                    {
                        // Draw icon
                        Global.DrawImage(g, this.Icon, new Rectangle(bounds.X + 6, bounds.Y + 6, bounds.Height - 12, bounds.Height - 12), foreColor, popupMenu.Alpha, 0, 0);
                    }
                    // Check text
                    if (String.IsNullOrEmpty(this.Text) == false)
                    {
                        // Check icon
                        if (this.Icon != null)
                        {
                            // Draw text
                            Global.DrawString(g, this.Text, this.Font, foreColor, new Rectangle(bounds.X + bounds.Height, bounds.Y, bounds.Width - bounds.Height - 7, bounds.Height - 1), StringAlignment.Near, StringAlignment.Center, true, true, false);
                        }
                        else
                        {
                            // Draw text
                            Global.DrawString(g, this.Text, this.Font, foreColor, new Rectangle(bounds.X + 6, bounds.Y, bounds.Width - 13, bounds.Height - 1), StringAlignment.Near, StringAlignment.Center, true, true, false);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Log event
                Global.LogEvent(this.GetType(), error, false, true, true);
            }
        }

        /// <summary>
        /// True only when the owning menu, if it is a VirtualPopupMenu, and this item are both
        /// enabled and the pointer lies inside GetBounds() at offset 0.
        /// </summary>
        public override Boolean HitTest(MouseEventArgs e)
        {
            // Check owner
            if (this.Owner != null)
            {
                // Verify
                VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                if (popupMenu != null)
                {
                    // Check enabled
                    if (popupMenu.Enabled == false)
                    {
                        // Disabled
                        return false;
                    }
                }
            }

            // Check enabled
            if (this.Enabled == false)
            {
                // Disabled
                return false;
            }

            // Return result of bounds test
            return GetBounds().Contains(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Repaints by invalidating the whole owning menu, and on Linux also calls Update on it.
        /// With any other owner the call does nothing, and the base implementation is never
        /// reached.
        /// </summary>
        public override void Invalidate()
        {
            // Check owner
            if (this.Owner != null)
            {
                // Verify
                VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                if (popupMenu != null)
                {
                    // Redraw menu
                    popupMenu.Invalidate();

                    // Check mono
                    if (Platform.IsLinux == true)
                    {
                        // Update
                        popupMenu.Update();
                    }

                    // Done
                    return;
                }
            }
        }

        /// <summary>
        /// offset only shifts x left. With the menu Position at (500,100), Width 200 and rows 36
        /// high, the row at index 2 gets (300,172,200,36), and GetBounds(396) gives x = -96.
        /// Without a VirtualPopupMenu owner the result is (0,0,0,Height).
        /// </summary>
        public Rectangle GetBounds(Int32 offset = 0)
        {
            // Initialize
            Int32 x = 0;
            Int32 y = 0;
            Int32 w = 0;
            Int32 h = this.Height;

            // Check owner
            if (this.Owner != null)
            {
                // Verify owner
                VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                if (popupMenu != null)
                {
                    // Update bounds
                    x = popupMenu.Position.X - popupMenu.Width - offset;
                    y = popupMenu.Position.Y;
                    // Each row listed before this one adds this row's Height to y. The scan stops
                    // at this item or at the first entry that is not a VirtualMenuItem, so if this
                    // item is absent y moves past every row.
                    for (Int32 i = 0; i < popupMenu.MenuItems.Count; i++)
                    {
                        // Verify
                        VirtualMenuItem item = popupMenu.MenuItems[i] as VirtualMenuItem;

                        // Check item
                        if ((item == null) || (item.Equals(this) == true))
                        {
                            // Done
                            break;
                        }

                        // Update y
                        y = y + h;
                    }
                    // Every row is as wide as the menu.
                    w = popupMenu.Width;
                }
            }

            // Return result
            return new Rectangle(x, y, w, h);
        }

        #endregion

        #region Events & Triggers

        /// <summary>
        /// Key input returns false without reaching the base handler when the owning menu is
        /// disabled, hidden, or its Alpha.Equals(0) is true. Otherwise the base handler decides. An
        /// exception leaves the result false.
        /// </summary>
        internal override Boolean KeyDownProc(KeyEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Notify base control
                result = base.KeyDownProc(e);
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// Applies the same menu gate as KeyDownProc, then uses the base key-press handling.
        /// </summary>
        internal override Boolean KeyPressProc(KeyPressEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Notify base control
                result = base.KeyPressProc(e);
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// Applies the same menu gate as KeyDownProc, then uses the base key-up handling.
        /// </summary>
        internal override Boolean KeyUpProc(KeyEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Notify base control
                result = base.KeyUpProc(e);
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// A click inside the row is consumed with any button, but OnMouseClick is raised only for
        /// the left button. Children are offered the click first, and it falls to the row only when
        /// none of them handles it.
        /// </summary>
        internal override Boolean MouseClickProc(MouseEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Check dependent controls
                if (this.Enabled == false)
                {
                    // Disabled
                    return false;
                }

                // Notify child controls backwards 
                for (Int32 i = this.VirtualControls.Count - 1; i >= 0; i--)
                {
                    // Notify child control
                    if (this.VirtualControls[i].MouseClickProc(e) == true)
                    {
                        // Set 
                        result = true;
                        // The first child, counting from the end of the list, that reports
                        // handling wins, and no earlier child is asked.
                        break;
                    }
                }

                // Check if child control didn't respond
                if (result == false)
                {
                    // Check mouse over
                    if (HitTest(e) == true)
                    {
                        // Check button
                        if (e.Button.Equals(MouseButtons.Left) == true)
                        {
                            // Mouse click event
                            OnMouseClick(e);
                        }

                        // Done
                        result = true;
                    }
                }
            }
            catch
            {
                // Ignore.
            }
            // False also means the row is disabled, the menu gate blocked the click, the pointer
            // lies outside, or an exception occurred.
            return result;
        }

        /// <summary>
        /// A press registers only when the pointer is inside, the row is not already down, and an
        /// earlier MouseMoveProc has set IsMouseOver. A press with no prior move over the row is
        /// not handled here. A registered press also sets Focused.
        /// </summary>
        internal override Boolean MouseDownProc(MouseEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Check dependent controls
                if (this.Enabled == false)
                {
                    // Disabled
                    return false;
                }

                // Notify child controls backwards 
                for (Int32 i = this.VirtualControls.Count - 1; i >= 0; i--)
                {
                    // Notify child control
                    if (this.VirtualControls[i].MouseDownProc(e) == true)
                    {
                        // Set result
                        result = true;
                        // Stops at the first child, from the end of the list, that reports
                        // handling the press.
                        break;
                    }
                }

                // Check if child control didn't respond
                if (result == false)
                {
                    // Check mouse over
                    if (HitTest(e) == true && IsMouseDown == false && IsMouseOver == true)
                    {
                        // Set focused
                        this.Focused = true;

                        // Update mouse down
                        IsMouseDown = true;

                        // Mouse down event
                        OnMouseDown(e);

                        // Done
                        result = true;
                    }
                }
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// Handles the pointer leaving. Children always receive fresh arguments with no button at
        /// (-1,-1), so they treat the pointer as outside whatever the real event carries. If no
        /// child handles it and the pointer is outside the row, a held button keeps IsMouseDown for
        /// dragging and raises a move. A press with no button held is ended with OnMouseUp. A plain
        /// hover ends with OnMouseLeave.
        /// </summary>
        internal override Boolean MouseLeaveProc(MouseEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Check dependent controls
                if (this.Enabled == false)
                {
                    // Disabled
                    return false;
                }

                // Notify child controls backwards 
                for (Int32 i = this.VirtualControls.Count - 1; i >= 0; i--)
                {
                    // Notify child control
                    if (this.VirtualControls[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)) == true)
                    {
                        // Set result
                        result = true;
                        // The first child, from the end of the list, that reports handling stops
                        // the loop.
                        break;
                    }
                }

                // Check if child control didn't respond
                if (result == false)
                {
                    // Check mouse over
                    if (HitTest(e) == false)
                    {
                        // Check if either button is down
                        if ((e.Button != MouseButtons.None) && (IsMouseDown == true))
                        {
                            // Update mouse over
                            IsMouseOver = false;

                            // Mouse move event
                            OnMouseMove(e);

                            // Done
                            result = true;
                        }
                        else if (IsMouseDown == true)
                        {
                            // Update properties
                            IsMouseDown = false;
                            // The press ended outside without a held button, so both flags are
                            // cleared and a mouse-up is raised instead of a click.
                            IsMouseOver = false;

                            // Mouse up event
                            OnMouseUp(e);

                            // Done
                            result = true;
                        }
                        else if (IsMouseOver == true)
                        {
                            // Update properties
                            IsMouseDown = false;
                            // Only hover was active, so leaving raises OnMouseLeave.
                            IsMouseOver = false;

                            // Mouse leave event
                            OnMouseLeave(e);

                            // Done
                            result = true;
                        }
                    }
                }
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// Every child first receives MouseLeaveProc with the real arguments, so children the
        /// pointer has left can reset, and then MouseMoveProc from the end of the list. Inside the
        /// row, a move with no button raises OnMouseEnter the first time. Later moves raise
        /// OnMouseMove while hovered or pressed. Any move inside returns true even when no event is
        /// raised.
        /// </summary>
        internal override Boolean MouseMoveProc(MouseEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Check dependent controls
                if (this.Enabled == false)
                {
                    // Disabled
                    return false;
                }

                // Notify child controls
                for (Int32 i = 0; i < this.VirtualControls.Count; i++)
                {
                    // Notify child control
                    this.VirtualControls[i].MouseLeaveProc(e);
                }

                // Notify child controls backwards 
                for (Int32 i = this.VirtualControls.Count - 1; i >= 0; i--)
                {
                    // Notify child control
                    if (this.VirtualControls[i].MouseMoveProc(e) == true)
                    {
                        // Set result
                        result = true;
                        // The first child, from the end of the list, that handles the move takes
                        // it, and the row's own state is left unchanged.
                        break;
                    }
                }

                // Check if child control didn't respond
                if (result == false)
                {
                    // Check mouse over
                    if (HitTest(e) == true)
                    {
                        // Check if either button is down
                        if ((e.Button == MouseButtons.None) && (IsMouseOver == false))
                        {
                            // Update mouse over
                            IsMouseOver = true;

                            // Mouse enter event
                            OnMouseEnter(e);
                        }
                        else if ((IsMouseDown == true) || (IsMouseOver == true))
                        {
                            // Mouse move event
                            OnMouseMove(e);
                        }

                        // Done
                        result = true;
                    }
                    else
                    {
                        // Check if either button is down
                        if ((e.Button != MouseButtons.None) && (IsMouseDown == true))
                        {
                            // Update mouse over
                            IsMouseOver = false;

                            // Mouse move event
                            OnMouseMove(e);

                            // Done
                            result = true;
                        }
                        else if (IsMouseDown == true)
                        {
                            // Update properties
                            IsMouseDown = false;
                            // Outside the row with no button held, a pending press is ended by
                            // OnMouseUp, as in MouseLeaveProc.
                            IsMouseOver = false;

                            // Mouse up event
                            OnMouseUp(e);

                            // Done
                            result = true;
                        }
                        else if (IsMouseOver == true)
                        {
                            // Update properties
                            IsMouseDown = false;
                            // Outside with neither press nor button, a hovered row raises
                            // OnMouseLeave once, after which both flags are false.
                            IsMouseOver = false;

                            // Mouse leave event
                            OnMouseLeave(e);

                            // Done
                            result = true;
                        }
                    }
                }
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// A release is handled only when no child takes it and it falls inside the row while
        /// IsMouseDown is set. A release outside clears no flags here. MouseMoveProc and
        /// MouseLeaveProc reset them when the pointer is outside.
        /// </summary>
        internal override Boolean MouseUpProc(MouseEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Check dependent controls
                if (this.Enabled == false)
                {
                    // Disabled
                    return false;
                }

                // Notify child controls backwards 
                for (Int32 i = this.VirtualControls.Count - 1; i >= 0; i--)
                {
                    // Notify child control
                    if (this.VirtualControls[i].MouseUpProc(e) == true)
                    {
                        // Set result
                        result = true;
                        // The first child, from the end of the list, that handles the release
                        // stops the loop, and focus is left alone.
                        break;
                    }
                }

                // Check if child control didn't respond
                if (result == false)
                {
                    // Clear focuses
                    foreach (VirtualControl control in this.VirtualControls)
                    {
                        // Clear focused
                        control.Focused = false;
                    }

                    // Check mouse over
                    if (HitTest(e) == true && IsMouseDown == true)
                    {
                        // Reset mouse down
                        IsMouseDown = false;

                        // Mouse up event
                        OnMouseUp(e);

                        // Done
                        result = true;
                    }
                }
            }
            catch
            {
                // Ignore.
            }
            // False is also returned when the gate blocks input, the row is disabled, or an
            // exception occurs.
            return result;
        }

        /// <summary>
        /// Applies the same menu gate as KeyDownProc, then uses the base wheel handling. Unlike the
        /// other mouse procedures it does not check this item's Enabled.
        /// </summary>
        internal override Boolean MouseWheelProc(MouseEventArgs e)
        {
            // Initialize
            Boolean result = false;

            // Catch all errors.
            try
            {
                // Check parent
                if (this.Owner != null)
                {
                    // Verify
                    VirtualPopupMenu popupMenu = this.Owner as VirtualPopupMenu;
                    if (popupMenu != null)
                    {
                        // Check if disabled or invisible
                        if ((popupMenu.Enabled == false) || (popupMenu.Visible == false) || (popupMenu.Alpha.Equals(0) == true))
                        {
                            // Disabled
                            return result;
                        }
                    }
                }

                // Notify base control
                result = base.MouseWheelProc(e);
            }
            catch
            {
                // Ignore.
            }
            return result;
        }

        /// <summary>
        /// Raised only by the Text setter. Subclasses can override it to react before or instead of
        /// the event.
        /// </summary>
        protected virtual void OnTextChanged(EventArgs e)
        {
            // Invoke events
            TextChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Raised when Text is assigned a different value, or any value while the current text is
        /// null or empty.
        /// </summary>
        public event EventHandler TextChanged;

        #endregion

    }

}
