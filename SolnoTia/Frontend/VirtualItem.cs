/*
 * Models one entry of a virtual list: it holds display settings, a VirtualControlCollection of
 * child controls, and the hover, press and focus state that drives its input events. The owner
 * feeds keyboard and mouse input into the internal *Proc methods. Each returns false at once when
 * the item is disabled, then, apart from Enter key presses, offers the input to the children from
 * last to first; if none takes it, the item updates IsMouseOver, IsMouseDown or Focused and raises
 * its own event. Visual setters call Invalidate, which forwards to the owner only when it is a
 * VirtualControl. Layout and child drawing work only when the owner is a VirtualItemCollection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SolnoTia.Backend;
using SolnoTia.Frontend;

namespace SolnoTia.Frontend {
    public class VirtualItem {
        public event EventHandler AlphaChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler EnterPressed;
        public event EventHandler FocusedChanged;
        public event EventHandler FontChanged;
        public event EventHandler HeightChanged;
        public event EventHandler IconChanged;
        public event EventHandler IsMouseDownChanged;
        public event EventHandler IsMouseOverChanged;
        public event EventHandler KeyDown;
        public event EventHandler KeyPress;
        public event EventHandler KeyUp;
        public event MouseEventHandler MouseClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseWheel;
        public event EventHandler OwnerChanged;
        /// <summary>
        /// These two are public delegate fields, not events, so outside code can assign or invoke
        /// them directly. They relay the child collection's ControlAdded and ControlRemoved through
        /// OnVirtualControlAdded and OnVirtualControlRemoved.
        /// </summary>
        public VirtualControlEventHandler VirtualControlAdded;
        public VirtualControlEventHandler VirtualControlRemoved;

        private float p_Alpha;
        /// <summary>
        /// Values outside 0..1 are clamped before storing, so setting -0.2 stores 0 and setting 1.7
        /// stores 1.
        /// </summary>
        public float Alpha {
            get { return p_Alpha; }
            set {
                if (!p_Alpha.Equals(value)) {
                    if (value < 0.0f) {
                        value = 0.0f;
                    }
                    if (value > 1.0f) {
                        value = 1.0f;
                    }
                    p_Alpha = value;
                    this.OnAlphaChanged(EventArgs.Empty);
                }
            }
        }

        private bool p_Enabled;
        /// <summary>
        /// Invalidate runs before EnabledChanged, so the owner is marked for repaint before
        /// handlers see the new state. A disabled item makes every *Proc return false at once, so
        /// neither it nor its children receive input.
        /// </summary>
        public bool Enabled {
            get { return p_Enabled; }
            set {
                if (!p_Enabled.Equals(value)) {
                    p_Enabled = value;
                    this.Invalidate();
                    this.OnEnabledChanged(EventArgs.Empty);
                }
            }
        }

        private bool p_Focused;
        /// <summary>
        /// Focus is exclusive among siblings only when Owner is a VirtualItemCollection. Gaining
        /// focus first clears Focused on every item in that collection, and each of those raises
        /// its own FocusedChanged before this item's flag is set. Losing focus, or having any other
        /// kind of owner, touches only this item.
        /// </summary>
        public bool Focused {
            get { return p_Focused; }
            set {
                if (!p_Focused.Equals(value)) {
                    if (value && p_Owner != null) {
                        // See if we are owned by an item collection
                        VirtualItemCollection items_owner = p_Owner as VirtualItemCollection;
                        if (items_owner != null) {
                            foreach (VirtualItem item in items_owner) {
                                if (item.Focused) {
                                    item.Focused = false;
                                }
                            }
                        }
                    }
                    p_Focused = value;
                    this.Invalidate();
                    this.OnFocusedChanged(EventArgs.Empty);
                }
            }
        }

        private Font p_Font;
        /// <summary>
        /// A null current font always takes the assignment; otherwise Font.Equals decides whether
        /// the value changed.
        /// </summary>
        public Font Font {
            get { return p_Font; }
            set {
                if (p_Font == null || !p_Font.Equals(value)) {
                    p_Font = value;
                    this.Invalidate();
                    this.OnFontChanged(EventArgs.Empty);
                }
            }
        }

        private int p_Height;
        /// <summary>
        /// Negative values are clamped to 0, so -5 stores 0. This setter raises HeightChanged
        /// without calling Invalidate.
        /// </summary>
        public int Height {
            get { return p_Height; }
            set {
                if (!p_Height.Equals(value)) {
                    if (value < 0) {
                        value = 0;
                    }
                    p_Height = value;
                    this.OnHeightChanged(EventArgs.Empty);
                }
            }
        }

        private Bitmap p_Icon;
        /// <summary>
        /// Uses the same change rule as Font: a null current icon always takes the new value.
        /// Dispose releases whichever bitmap is held here, so a bitmap assigned to this property
        /// becomes owned by the item.
        /// </summary>
        public Bitmap Icon {
            get { return p_Icon; }
            set {
                if (p_Icon == null || !p_Icon.Equals(value)) {
                    p_Icon = value;
                    this.Invalidate();
                    this.OnIconChanged(EventArgs.Empty);
                }
            }
        }

        private bool p_IsMouseDown;
        /// <summary>
        /// Set from the mouse *Procs. It is true from an accepted MouseDownProc until MouseUp is
        /// raised by MouseUpProc, MouseMoveProc or MouseLeaveProc.
        /// </summary>
        public bool IsMouseDown {
            get { return p_IsMouseDown; }
            internal set {
                if (!p_IsMouseDown.Equals(value)) {
                    p_IsMouseDown = value;
                    this.Invalidate();
                    this.OnIsMouseDownChanged(EventArgs.Empty);
                }
            }
        }

        private bool p_IsMouseOver;
        /// <summary>
        /// MouseMoveProc sets this true when the pointer enters the bounds with no button held, and
        /// clears it when the pointer leaves. MouseDownProc requires it to be true, so a press is
        /// accepted only after a move has registered the hover.
        /// </summary>
        public bool IsMouseOver {
            get { return p_IsMouseOver; }
            internal set {
                if (!p_IsMouseOver.Equals(value)) {
                    p_IsMouseOver = value;
                    this.Invalidate();
                    this.OnIsMouseOverChanged(EventArgs.Empty);
                }
            }
        }

        private object p_Owner;
        /// <summary>
        /// VirtualItemCollection assigns this on add and insert and clears it on remove; the stored
        /// object is the collection's owner. Its runtime type selects behaviour elsewhere. A
        /// VirtualItemCollection enables sibling focus, bounds stacking and child drawing, while a
        /// VirtualControl receives Invalidate calls and gates HitTest through its Enabled state.
        /// </summary>
        public object Owner {
            get { return p_Owner; }
            internal set {
                if (p_Owner == null || !p_Owner.Equals(value)) {
                    p_Owner = value;
                    this.OnOwnerChanged(EventArgs.Empty);
                }
            }
        }

        private VirtualControlCollection p_VirtualControls;
        public VirtualControlCollection VirtualControls {
            get { return p_VirtualControls; }
        }

        /// <summary>
        /// Defaults are fully opaque, enabled, unfocused, a 12-point font in the menu font family,
        /// height 256, no icon and no owner. The child collection is created with this item as its
        /// owner.
        /// </summary>
        public VirtualItem() {
            try {
                p_Alpha = 1.0f;
                p_Enabled = true;
                p_Focused = false;
                p_Font = new Font(SystemFonts.MenuFont.FontFamily, 12);
                p_Height = 256;
                p_Icon = null;
                p_IsMouseDown = false;
                p_IsMouseOver = false;
                p_Owner = null;

                p_VirtualControls = new VirtualControlCollection(this);
                // Child add and remove notifications are re-raised as this item's
                // VirtualControlAdded and VirtualControlRemoved.
                p_VirtualControls.ControlAdded += new VirtualControlEventHandler(p_VirtualControls_ControlAdded);
                p_VirtualControls.ControlRemoved += new VirtualControlEventHandler(p_VirtualControls_ControlRemoved);
            }
            catch { }
        }

        private void p_VirtualControls_ControlAdded(object sender, VirtualControlEventArgs e) {
            this.OnVirtualControlAdded(e);
        }

        private void p_VirtualControls_ControlRemoved(object sender, VirtualControlEventArgs e) {
            this.OnVirtualControlRemoved(e);
        }

        /// <summary>
        /// Releases only the icon bitmap and clears the field, so a second call does nothing. Any
        /// failure is logged rather than thrown.
        /// </summary>
        public virtual void Dispose() {
            try {
                if (p_Icon != null) {
                    p_Icon.Dispose();
                    p_Icon = null;
                }
            }
            catch (Exception e) {
                Global.LogEvent(this.GetType(), e, false, true, true, "Dispose");
            }
        }

        /// <summary>
        /// Nothing is drawn without an owner, and children are drawn only when the owner is a
        /// VirtualItemCollection. Each child receives the offset shifted by this item's bounds:
        /// with offset (5,10) and bounds at (0,200), children draw relative to (5,210). Children
        /// are painted in collection order, so later ones land on top. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public virtual void Draw(Graphics g, Point offset) {
            try {
                if (p_Owner == null) {
                    return;
                }

                if (p_Owner is VirtualItemCollection) {
                    Rectangle b = this.GetBounds();
                    // Draw controls
                    foreach (VirtualControl ctrl in p_VirtualControls) {
                        ctrl.Draw(g, new Point(offset.X + b.X, offset.Y + b.Y));
                    }
                }
            }
            catch (Exception e) {
                Global.LogEvent(this.GetType(), e, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Width and height are fixed at 100 and x stays 0. When the owner is a
        /// VirtualItemCollection, y is the sum of the heights that GetBounds reports for every item
        /// before this one, found by scanning until Equals matches this item. With the base
        /// implementation the third item gets y = 200. If the item is absent, y covers all items.
        /// Any other owner yields (0,0,100,100).
        /// </summary>
        public virtual Rectangle GetBounds() {
            int x = 0, y = 0, w = 100, h = 100;
            try {
                if (p_Owner != null) {
                    // Check for parent owner in collection
                    VirtualItemCollection vi;
                    vi = p_Owner as VirtualItemCollection;
                    if (vi != null) {
                        for (int i = 0; i < vi.Count; i++) {
                            VirtualItem item = vi[i];
                            if (item.Equals(this)) {
                                break;
                            }

                            // Get height
                            y += item.GetBounds().Height;
                        }
                    }
                }
            }
            catch (Exception e) {
                Global.LogEvent(this.GetType(), e, false, true, true, "GetBounds");
            }
            return new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// Compares e's coordinates directly against GetBounds with no offset, so callers must pass
        /// coordinates in the same space as those bounds. Only Enabled states matter: a disabled
        /// item, or a disabled owning VirtualControl, never hits, and Focused plays no part.
        /// </summary>
        public virtual bool HitTest(MouseEventArgs e) {

            // Do the control and parent have focus AND are enabled?
            if (p_Owner != null) {
                VirtualControl control = p_Owner as VirtualControl;
                if (control != null && !control.Enabled) {
                    return false;
                }
            }
            if (!p_Enabled) {
                return false;
            }


            return GetBounds().Contains(new System.Drawing.Point(e.X, e.Y));
        }

        /// <summary>
        /// A repaint is requested only through an owning VirtualControl. With no owner, or an owner
        /// of any other type, the call has no effect.
        /// </summary>
        public virtual void Invalidate() {
            if (p_Owner != null) {
                VirtualControl c = p_Owner as VirtualControl;
                if (c != null) {
                    c.Invalidate();
                }
            }
        }

        /// <summary>
        /// Replaces the font with a 6-pixel regular face built from Global.InterBold. The field is
        /// written directly, so FontChanged is not raised and Invalidate is not called. On failure
        /// the error is logged and the old font is kept.
        /// </summary>
        public virtual void UpdateFonts() {
            try {
                GraphicsUnit graphicsUnit = GraphicsUnit.Pixel;
                byte gdiCharSet = 0;
                this.p_Font = new Font(Global.InterBold, 6, FontStyle.Regular, graphicsUnit, gdiCharSet);
            }
            catch (Exception e) {
                Global.LogEvent(this.GetType(), e, false, true, true, "UpdateFonts");
            }
        }

        /// <summary>
        /// Keyboard input is accepted only when the item is enabled and focused. Children are
        /// offered the key from last to first, the reverse of drawing order, and the first that
        /// returns true stops the search. Only when none does is KeyDown raised here. The result
        /// reports whether a child consumed the key, not whether KeyDown was raised, and any
        /// exception is swallowed, returning the result so far.
        /// </summary>
        internal virtual bool KeyDownProc(KeyEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                if (!p_Focused) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.KeyDownProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    this.OnKeyDown(e);
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Uses the same gating and child order as KeyDownProc, except that a carriage return is
        /// handled first. EnterPressed is raised, true is returned, and neither the children nor
        /// KeyPress see that character.
        /// </summary>
        internal virtual bool KeyPressProc(KeyPressEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                if (!p_Focused) {
                    return false;
                }

                if(e.KeyChar == '\r') {
                    // Create enter pressed event
                    OnEnterPressed(e);
                    return true;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.KeyPressProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    this.OnKeyPress(e);
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Mirrors KeyDownProc for key release, returning true only when a child consumed it.
        /// </summary>
        internal virtual bool KeyUpProc(KeyEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                if (!p_Focused) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.KeyUpProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    this.OnKeyUp(e);
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Has no focus requirement. If no child claims the click, a hit inside the bounds returns
        /// true for any button, but MouseClick is raised only for the left button, so a right click
        /// inside the item is consumed without an event.
        /// </summary>
        internal virtual bool MouseClickProc(MouseEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.MouseClickProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    // Validate hit and mouse button
                    if (this.HitTest(e)) {
                        if (e.Button.Equals(MouseButtons.Left)) {
                            this.OnMouseClick(e);
                        }
                        return true;
                    }
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// A press is taken only when the pointer is inside, the item is already hovering and it is
        /// not already down; no button filter applies. Focused is set before IsMouseDown, so
        /// sibling items in an item collection lose focus first, and then MouseDown is raised.
        /// </summary>
        internal virtual bool MouseDownProc(MouseEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.MouseDownProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    // We don't need to check mouse button
                    // Validate hit, mouse over state and not down state
                    if (this.HitTest(e) && !p_IsMouseDown && p_IsMouseOver) {
                        this.Focused = true;
                        this.IsMouseDown = true;
                        this.OnMouseDown(e);
                        return true;
                    }
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Children first get their own MouseLeaveProc in reverse order. While the pointer is still
        /// inside, nothing happens. Outside there are three cases. A held button with IsMouseDown
        /// set keeps the press, clears hover and reports MouseMove, so dragging continues.
        /// Otherwise a pending press ends with MouseUp. Otherwise an active hover ends with
        /// MouseLeave. For example, with IsMouseDown set, the left button held and the pointer
        /// outside, IsMouseOver becomes false, MouseMove is raised and true is returned.
        /// </summary>
        internal virtual bool MouseLeaveProc(MouseEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.MouseLeaveProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    // Validate we're no longer hitting
                    if (!this.HitTest(e)) {
                        // Do we have a button press?
                        if (e.Button != MouseButtons.None && this.p_IsMouseDown) {
                            this.IsMouseOver = false;
                            this.OnMouseMove(e);
                            return true;
                        }

                        // Reset states
                        if (this.p_IsMouseDown) {
                            this.IsMouseDown = false;
                            this.IsMouseOver = false;
                            this.OnMouseUp(e);
                            return true;
                        }
                        else if (this.p_IsMouseOver) {
                            this.IsMouseDown = false;
                            this.IsMouseOver = false;
                            this.OnMouseLeave(e);
                            return true;
                        }
                    }
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Every child first gets MouseLeaveProc, whatever it returns, so children the pointer has
        /// left can clear their hover or press state before any child sees the move. The move
        /// itself is then offered to children from last to first.
        /// </summary>
        internal virtual bool MouseMoveProc(MouseEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                // Check for leaving control
                for (int i = 0; i < p_VirtualControls.Count; i++) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    ctrl.MouseLeaveProc(e);
                }

                // Process mouse move
                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.MouseMoveProc(e)) {
                        b = true;
                        break;
                    }
                }

                // Inside the bounds, with no button held and no hover yet, hover starts and
                // MouseEnter is raised; otherwise MouseMove is raised only if the item is hovering
                // or pressed. Any hit returns true even when no event fires, for example when the
                // pointer enters with a button already held from elsewhere.
                if (!b) {
                    // Validate hovering over the control
                    if (this.HitTest(e)) {
                        // Validate not dragging, and ownership of over button
                        if (e.Button.Equals(MouseButtons.None) && !p_IsMouseOver) {
                            // Enter event
                            this.IsMouseOver = true;
                            this.OnMouseEnter(e);
                        }
                        else {
                            // Move event
                            if (p_IsMouseDown || p_IsMouseOver) {
                                this.OnMouseMove(e);
                            }
                        }

                        return true;
                    }
                    else {
                        // Validate not dragging
                        if (e.Button != MouseButtons.None && this.p_IsMouseDown) {
                            // The press survives while dragging outside: IsMouseDown stays true
                            // and only hover is cleared.
                            this.IsMouseOver = false;
                            this.OnMouseMove(e);
                            return true;
                        }

                        // Reset states
                        if (this.p_IsMouseDown) {
                            // With the button released outside the bounds, a press that
                            // MouseUpProc left set, since it ignores releases outside, is ended
                            // here with MouseUp.
                            this.IsMouseDown = false;
                            this.IsMouseOver = false;
                            this.OnMouseUp(e);
                            return true;
                        }
                        else if (this.p_IsMouseOver) {
                            this.IsMouseDown = false;
                            this.IsMouseOver = false;
                            this.OnMouseLeave(e);
                            return true;
                        }
                    }
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// If no child consumes the release, Focused is set to false on every child, even when the
        /// release lands outside this item. The press ends only for a release inside the bounds
        /// while IsMouseDown is set; no button filter and no focus check apply.
        /// </summary>
        internal virtual bool MouseUpProc(MouseEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.MouseUpProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    foreach (VirtualControl ctrl in p_VirtualControls) {
                        ctrl.Focused = false;
                    }

                    if (this.HitTest(e) && p_IsMouseDown) {
                        this.IsMouseDown = false;
                        this.OnMouseUp(e);
                        return true;
                    }
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Wheel input requires the item to be enabled and focused but runs no hit test, so the
        /// pointer position is not checked. A zero Delta is not consumed.
        /// </summary>
        internal virtual bool MouseWheelProc(MouseEventArgs e) {
            bool b = false;
            try {
                if (!p_Enabled) {
                    return false;
                }

                if (!p_Focused) {
                    return false;
                }

                for (int i = p_VirtualControls.Count - 1; i >= 0; i--) {
                    VirtualControl ctrl = p_VirtualControls[i];
                    if (ctrl.MouseWheelProc(e)) {
                        b = true;
                        break;
                    }
                }
                if (!b) {
                    if (e.Delta != 0) {
                        this.OnMouseWheel(e);
                        return true;
                    }
                }
            }
            catch {
            }
            return b;
        }

        /// <summary>
        /// Each On* method invokes its handlers with this item as sender. A subclass overriding one
        /// must call the base method for the event to still be raised.
        /// </summary>
        protected virtual void OnAlphaChanged(EventArgs e) {
            if (this.AlphaChanged != null) {
                this.AlphaChanged(this, e);
            }
        }

        protected virtual void OnEnabledChanged(EventArgs e) {
            if (this.EnabledChanged != null) {
                this.EnabledChanged(this, e);
            }
        }

        protected virtual void OnEnterPressed(EventArgs e) {
            if (this.EnterPressed != null) {
                this.EnterPressed(this, e);
            }
        }

        protected virtual void OnFocusedChanged(EventArgs e) {
            if (this.FocusedChanged != null) {
                this.FocusedChanged(this, e);
            }
        }

        protected virtual void OnFontChanged(EventArgs e) {
            if (this.FontChanged != null) {
                this.FontChanged(this, e);
            }
        }

        protected virtual void OnHeightChanged(EventArgs e) {
            if (this.HeightChanged != null) {
                this.HeightChanged(this, e);
            }
        }

        protected virtual void OnIconChanged(EventArgs e) {
            if (this.IconChanged != null) {
                this.IconChanged(this, e);
            }
        }

        protected virtual void OnIsMouseDownChanged(EventArgs e) {
            if (this.IsMouseDownChanged != null) {
                this.IsMouseDownChanged(this, e);
            }
        }

        protected virtual void OnIsMouseOverChanged(EventArgs e) {
            if (this.IsMouseOverChanged != null) {
                this.IsMouseOverChanged(this, e);
            }
        }

        protected virtual void OnKeyDown(KeyEventArgs e) {
            if (this.KeyDown != null) {
                this.KeyDown(this, e);
            }
        }

        protected virtual void OnKeyPress(KeyPressEventArgs e) {
            if (this.KeyPress != null) {
                this.KeyPress(this, e);
            }
        }

        protected virtual void OnKeyUp(KeyEventArgs e) {
            if (this.KeyUp != null) {
                this.KeyUp(this, e);
            }
        }

        protected virtual void OnMouseClick(MouseEventArgs e) {
            if (this.MouseClick != null) {
                this.MouseClick(this, e);
            }
        }

        protected virtual void OnMouseDown(MouseEventArgs e) {
            if (this.MouseDown != null) {
                this.MouseDown(this, e);
            }
        }

        protected virtual void OnMouseEnter(MouseEventArgs e) {
            if (this.MouseEnter != null) {
                this.MouseEnter(this, e);
            }
        }

        protected virtual void OnMouseLeave(MouseEventArgs e) {
            if (this.MouseLeave != null) {
                this.MouseLeave(this, e);
            }
        }

        protected virtual void OnMouseMove(MouseEventArgs e) {
            if (this.MouseMove != null) {
                this.MouseMove(this, e);
            }
        }

        protected virtual void OnMouseUp(MouseEventArgs e) {
            if (this.MouseUp != null) {
                this.MouseUp(this, e);
            }
        }

        protected virtual void OnMouseWheel(MouseEventArgs e) {
            if (this.MouseWheel != null) {
                this.MouseWheel(this, e);
            }
        }

        protected virtual void OnOwnerChanged(EventArgs e) {
            if (this.OwnerChanged != null) {
                this.OwnerChanged(this, e);
            }
        }

        protected virtual void OnVirtualControlAdded(VirtualControlEventArgs e) {
            if (this.VirtualControlAdded != null) {
                this.VirtualControlAdded(this, e);
            }
        }

        protected virtual void OnVirtualControlRemoved(VirtualControlEventArgs e) {
            if (this.VirtualControlRemoved != null) {
                this.VirtualControlRemoved(this, e);
            }
        }

    }
}
