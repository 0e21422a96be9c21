/*
 * Base type for lightweight controls that have no window of their own. Each one keeps its bounds,
 * colours, text, image, focus and mouse state, and relies on an owner container to repaint it and
 * pass it input. Property setters store a value only when it differs; most then ask the owner to
 * repaint the control's padded area before raising the matching Changed event. The owner sends raw
 * mouse and keyboard input to the internal *Proc methods, which refuse input while the owner or
 * the control is disabled or hidden, hit-test against the bounds, and step IsMouseOver and
 * IsMouseDown to decide which event to raise. Focus is kept exclusive within one owner's
 * VirtualControls collection, and z-order is changed by moving the control within that collection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// the base virtual control from which all other virtual controls are created
    /// </summary>
    public class VirtualControl
    {
        #region Declarations

        private StringAlignment p_Alignment;
        private Color p_BackColor;
        /// <summary>
        /// Holds both position and size: Location and Size read and write parts of this one
        /// rectangle, and an empty rectangle makes HitTest fail and leaves Draw's guarded block
        /// unentered.
        /// </summary>
        private Rectangle p_Bounds;
        private Boolean p_Clickable;
        private Color p_DisabledColor;
        /// <summary>
        /// Enabled is what HitTest and every Proc method check, so clearing it stops all input to
        /// the control.
        /// </summary>
        private Boolean p_Enabled;
        /// <summary>
        /// EnabledState is only stored, repainted and announced here; no input or hit-test path
        /// reads it.
        /// </summary>
        private Boolean p_EnabledState;
        private Boolean p_Focusable;
        /// <summary>
        /// Setting Focused to true clears this flag on every other control in the same owner's
        /// collection, so focus is exclusive there.
        /// </summary>
        private Boolean p_Focused;
        private Font p_Font;
        private Color p_ForeColor;
        private Bitmap p_Image;
        private Point p_ImageOffset;
        /// <summary>
        /// Set by MouseDownProc and cleared by MouseUpProc, or by MouseMoveProc or MouseLeaveProc
        /// when they see no button held outside the bounds; MouseClickProc requires it.
        /// </summary>
        private Boolean p_IsMouseDown;
        /// <summary>
        /// Set when the pointer moves inside the bounds with no button held; MouseDownProc requires
        /// it, so a press registers only after such a hover move has been seen.
        /// </summary>
        private Boolean p_IsMouseOver;
        /// <summary>
        /// Typed as Object: every method that uses it tests it with 'is' against the container
        /// types and casts, so an owner of any other type gets none of the repaint, focus, z-order
        /// or disabled-owner handling.
        /// </summary>
        private Object p_Owner;
        /// <summary>
        /// Widens the rectangle that the parameterless Invalidate sends to the owner; it has no
        /// effect on HitTest.
        /// </summary>
        private Padding p_Padding;
        private Boolean p_ScaleImage;
        /// <summary>
        /// Public, so code that writes this field directly bypasses the Tag setter and TagChanged
        /// is not raised.
        /// </summary>
        public Object p_Tag;
        private String p_Text;
        private Boolean p_UnderDevelopment;
        private Boolean p_Visible;
        /// <summary>
        /// Visible gates drawing, hit testing and input, while VisibleState is only stored and
        /// announced, without a repaint.
        /// </summary>
        private Boolean p_VisibleState;

        #endregion

        #region Events

        /// <summary>
        /// Each Changed event is raised by its property setter after the stored value has changed,
        /// through the matching protected On method; an override that skips the base call stops the
        /// event.
        /// </summary>
        public event EventHandler AlignmentChanged;

        public event EventHandler BackColorChanged;
        public event EventHandler ClickableChanged;
        public event EventHandler DisabledColorChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler EnabledStateChanged;
        /// <summary>
        /// Raised in place of KeyPress when the typed character is a carriage return.
        /// </summary>
        public event EventHandler EnterPressed;
        public event EventHandler FocusableChanged;
        public event EventHandler FocusedChanged;
        public event EventHandler FontChanged;
        public event EventHandler ForeColorChanged;
        public event EventHandler ImageChanged;
        public event EventHandler ImageOffsetChanged;
        public event EventHandler IsMouseDownChanged;
        public event EventHandler IsMouseOverChanged;
        /// <summary>
        /// Declared as EventHandler, so handlers get the KeyEventArgs or KeyPressEventArgs typed as
        /// plain EventArgs and must cast to read key data.
        /// </summary>
        public event EventHandler KeyDown;
        public event EventHandler KeyPress;
        public event EventHandler KeyUp;
        public event EventHandler LocationChanged;

        /// <summary>
        /// Raised from the *Proc methods after IsMouseOver and IsMouseDown have been updated, so
        /// handlers see the new state.
        /// </summary>
        public event MouseEventHandler MouseClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseWheel;

        public event EventHandler OwnerChanged;
        public event EventHandler PaddingChanged;
        public event EventHandler ScaleImageChanged;
        public event EventHandler SizeChanged;
        public event EventHandler TagChanged;
        public event EventHandler TextChanged;
        public event EventHandler UnderDevelopmentChanged;
        public event EventHandler VisibleChanged;
        public event EventHandler VisibleStateChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets the defaults: enabled, visible, clickable and focusable, a transparent background,
        /// black foreground, empty text and empty bounds, and a disabled colour taken from the
        /// shared Global settings.
        /// </summary>
        public VirtualControl()
        {
            // The empty catch swallows any exception, so a throw partway leaves the later fields
            // at their type defaults; a throw while creating the font would leave Visible and
            // VisibleState false and Text null.
            try
            {
                p_Alignment = StringAlignment.Near;
                p_BackColor = Color.Transparent;
                p_Bounds = new Rectangle();
                p_Clickable = true;
                p_DisabledColor = SolnoTia.Backend.Global.DisabledColor;
                p_Enabled = true;
                p_EnabledState = true;
                p_Focusable = true;
                p_Focused = false;
                // The Font(FontFamily, float) constructor measures the 12 in points; only the
                // family is borrowed from the system menu font.
                p_Font = new Font(SystemFonts.MenuFont.FontFamily, 12);
                p_ForeColor = Color.Black;
                p_Image = null;
                p_ImageOffset = new Point();
                p_IsMouseDown = false;
                p_IsMouseOver = false;
                p_Owner = null;
                p_Padding = new Padding(0);
                p_ScaleImage = false;
                p_Tag = null;
                p_Text = String.Empty;
                p_UnderDevelopment = false;
                p_Visible = true;
                p_VisibleState = true;
            }
            catch
            {
            }
        }

        #endregion

        #region Public Properties/Methods

        public StringAlignment Alignment
        {
            get
            {
                return p_Alignment;
            }
            set
            {
                // An equal value raises nothing; a change raises AlignmentChanged but, unlike the
                // colour and text setters, does not call Invalidate.
                if (!p_Alignment.Equals(value))
                {
                    p_Alignment = value;
                    OnAlignmentChanged(EventArgs.Empty);
                }
            }
        }

        public Color BackColor
        {
            get
            {
                return p_BackColor;
            }
            set
            {
                if (!p_BackColor.Equals(value))
                {
                    p_BackColor = value;
                    // Invalidate runs before the event, so the repaint request is already made
                    // even if a handler throws.
                    Invalidate();
                    OnBackColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Read-only and returned by value, since Rectangle is a struct: changing the result does
        /// not move the control; use Location, Size or SetBounds.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return p_Bounds;
            }
        }

        /// <summary>
        /// Clickable only gates the MouseClick event; a control with it cleared still claims a
        /// click in MouseClickProc.
        /// </summary>
        public Boolean Clickable
        {
            get
            {
                return p_Clickable;
            }
            set
            {
                if (!p_Clickable.Equals(value))
                {
                    p_Clickable = value;
                    // No repaint is requested, since clickability changes no drawn state in this
                    // class.
                    OnClickableChanged(EventArgs.Empty);
                }
            }
        }

        public Color DisabledColor
        {
            get
            {
                return p_DisabledColor;
            }
            set
            {
                if (!p_DisabledColor.Equals(value))
                {
                    p_DisabledColor = value;
                    Invalidate();
                    OnDisabledColorChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean Enabled
        {
            get
            {
                return p_Enabled;
            }
            set
            {
                if (!p_Enabled.Equals(value))
                {
                    // Repaints the control's area so the change shows, then raises EnabledChanged.
                    p_Enabled = value;
                    Invalidate();
                    OnEnabledChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean EnabledState
        {
            get
            {
                return p_EnabledState;
            }
            set
            {
                if (!p_EnabledState.Equals(value))
                {
                    p_EnabledState = value;
                    Invalidate();
                    OnEnabledStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clearing Focusable does not remove existing focus; it only makes later Focused
        /// assignments be ignored.
        /// </summary>
        public Boolean Focusable
        {
            get
            {
                return p_Focusable;
            }
            set
            {
                if (!p_Focusable.Equals(value))
                {
                    p_Focusable = value;
                    OnFocusableChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean Focused
        {
            get
            {
                return p_Focused;
            }
            set
            {
                // Assignments of either value are dropped when the control is not focusable, so a
                // control focused before Focusable was cleared stays focused.
                if (!p_Focusable)
                {
                    return;
                }

                if (!p_Focused.Equals(value))
                {
                    // Gaining focus first clears Focused on each control in the owner's
                    // VirtualControls. This control is skipped because its own flag is still false
                    // here. Each sibling then runs this setter with false, which skips the sibling
                    // loop and the owner step but repaints the sibling and raises its
                    // FocusedChanged.
                    if (value && p_Owner != null)
                    {
                        if (p_Owner is VirtualUserControl)
                        {
                            foreach (VirtualControl control in ((VirtualUserControl)p_Owner).VirtualControls)
                            {
                                if (control.Focused)
                                {
                                    control.Focused = false;
                                }
                            }
                        }

                        if (p_Owner is VirtualPanel)
                        {
                            foreach (VirtualControl control in ((VirtualPanel)p_Owner).VirtualControls)
                            {
                                if (control.Focused)
                                {
                                    control.Focused = false;
                                }
                            }
                        }

                        if (p_Owner is VirtualCategory)
                        {
                            foreach (VirtualControl control in ((VirtualCategory)p_Owner).VirtualControls)
                            {
                                if (control.Focused)
                                {
                                    control.Focused = false;
                                }
                            }
                        }

                        if (p_Owner is VirtualAlert)
                        {
                            foreach (VirtualControl control in ((VirtualAlert)p_Owner).VirtualControls)
                            {
                                if (control.Focused)
                                {
                                    control.Focused = false;
                                }
                            }
                        }

                        if (p_Owner is VirtualIDCard)
                        {
                            foreach (VirtualControl control in ((VirtualIDCard)p_Owner).VirtualControls)
                            {
                                if (control.Focused)
                                {
                                    control.Focused = false;
                                }
                            }
                        }

                        if (p_Owner is VirtualLocation)
                        {
                            foreach (VirtualControl control in ((VirtualLocation)p_Owner).VirtualControls)
                            {
                                if (control.Focused)
                                {
                                    control.Focused = false;
                                }
                            }
                        }
                    }

                    // The flag is set only after siblings are cleared, so inside their
                    // FocusedChanged handlers this control still reports false.
                    p_Focused = value;

                    // Focus then propagates upward. User-control and ID-card owners get Focused
                    // and BringToFront, category, alert and location owners get Focused only, and
                    // panel owners are only brought to front. Losing focus leaves the owner
                    // untouched.
                    if (p_Focused && p_Owner != null)
                    {
                        if (p_Owner is VirtualUserControl)
                        {
                            ((VirtualUserControl)p_Owner).Focused = true;
                            ((VirtualUserControl)p_Owner).BringToFront();
                        }

                        if (p_Owner is VirtualPanel)
                        {
                            ((VirtualPanel)p_Owner).BringToFront();
                        }

                        if (p_Owner is VirtualCategory)
                        {
                            ((VirtualCategory)p_Owner).Focused = true;
                        }

                        if (p_Owner is VirtualAlert)
                        {
                            ((VirtualAlert)p_Owner).Focused = true;
                        }

                        if (p_Owner is VirtualIDCard)
                        {
                            ((VirtualIDCard)p_Owner).Focused = true;
                            ((VirtualIDCard)p_Owner).BringToFront();
                        }

                        if (p_Owner is VirtualLocation)
                        {
                            ((VirtualLocation)p_Owner).Focused = true;
                        }
                    }

                    Invalidate();
                    OnFocusedChanged(EventArgs.Empty);
                }
            }
        }

        public Font Font
        {
            get
            {
                return p_Font;
            }
            set
            {
                // While no font is stored, any assignment, even null, counts as a change;
                // otherwise Font.Equals decides.
                if (p_Font == null || !p_Font.Equals(value))
                {
                    p_Font = value;
                    Invalidate();
                    OnFontChanged(EventArgs.Empty);
                }
            }
        }

        public Color ForeColor
        {
            get
            {
                return p_ForeColor;
            }
            set
            {
                if (!p_ForeColor.Equals(value))
                {
                    p_ForeColor = value;
                    Invalidate();
                    OnForeColorChanged(EventArgs.Empty);
                }
            }
        }

        public Bitmap Image
        {
            get
            {
                return p_Image;
            }
            set
            {
                // Same null rule as Font: with no image stored, any assignment raises
                // ImageChanged, and assigning null to a stored image replaces it.
                if (p_Image == null || !p_Image.Equals(value))
                {
                    p_Image = value;
                    Invalidate();
                    OnImageChanged(EventArgs.Empty);
                }
            }
        }

        public Point ImageOffset
        {
            get
            {
                return p_ImageOffset;
            }
            set
            {
                if (!p_ImageOffset.Equals(value))
                {
                    p_ImageOffset = value;
                    Invalidate();
                    OnImageOffsetChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean IsMouseDown
        {
            get
            {
                return p_IsMouseDown;
            }
            // Internal setter, so only code in this assembly, such as the Proc methods, changes
            // the pressed state; each change repaints and raises IsMouseDownChanged.
            internal set
            {
                if (!p_IsMouseDown.Equals(value))
                {
                    p_IsMouseDown = value;
                    Invalidate();
                    OnIsMouseDownChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean IsMouseOver
        {
            get
            {
                return p_IsMouseOver;
            }
            // Like IsMouseDown, set only from this assembly; toggling it repaints the padded area.
            internal set
            {
                if (!p_IsMouseOver.Equals(value))
                {
                    p_IsMouseOver = value;
                    Invalidate();
                    OnIsMouseOverChanged(EventArgs.Empty);
                }
            }
        }

        public Point Location
        {
            get
            {
                // Built from the X and Y of p_Bounds on every read.
                return new Point(p_Bounds.X, p_Bounds.Y);
            }
            set
            {
                // Moves without touching width or height. Invalidate runs after the move, so the
                // repaint it requests covers the new position, not the old one.
                if (value.X != p_Bounds.X || value.Y != p_Bounds.Y)
                {
                    p_Bounds.X = value.X;
                    p_Bounds.Y = value.Y;
                    Invalidate();
                    OnLocationChanged(EventArgs.Empty);
                }
            }
        }

        public Object Owner
        {
            get
            {
                return p_Owner;
            }
            internal set
            {
                // While no owner is stored, any assignment, including null, raises OwnerChanged.
                // Once set, assigning the same owner is ignored, and assigning null clears it and
                // raises the event.
                if (p_Owner == null || !p_Owner.Equals(value))
                {
                    p_Owner = value;
                    OnOwnerChanged(EventArgs.Empty);
                }
            }
        }

        public Padding Padding
        {
            get
            {
                return p_Padding;
            }
            set
            {
                // Compares all four sides, so changing only Bottom still counts; each side is then
                // copied into the stored struct.
                if (value.Left != p_Padding.Left || value.Top != p_Padding.Top || value.Right != p_Padding.Right || value.Bottom != p_Padding.Bottom)
                {
                    p_Padding.Left = value.Left;
                    p_Padding.Top = value.Top;
                    p_Padding.Right = value.Right;
                    p_Padding.Bottom = value.Bottom;
                    // Only PaddingChanged is raised, with no repaint, although the new padding
                    // widens later Invalidate rectangles.
                    OnPaddingChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean ScaleImage
        {
            get
            {
                return p_ScaleImage;
            }
            set
            {
                if (!p_ScaleImage.Equals(value))
                {
                    p_ScaleImage = value;
                    Invalidate();
                    OnScaleImageChanged(EventArgs.Empty);
                }
            }
        }

        public Size Size
        {
            get
            {
                return new Size(p_Bounds.Width, p_Bounds.Height);
            }
            set
            {
                // Invalidate runs after the resize, so shrinking from 100x40 to 100x30 requests
                // only the 30-pixel-high area, and the strip that was dropped is not included in
                // this request.
                if (value.Width != p_Bounds.Width || value.Height != p_Bounds.Height)
                {
                    p_Bounds.Width = value.Width;
                    p_Bounds.Height = value.Height;
                    Invalidate();
                    OnSizeChanged(EventArgs.Empty);
                }
            }
        }

        public Object Tag
        {
            get
            {
                return p_Tag;
            }
            set
            {
                // Same null rule as Owner: with no tag stored, every assignment raises TagChanged,
                // and assigning null to a set tag clears it.
                if (p_Tag == null || !p_Tag.Equals(value))
                {
                    p_Tag = value;
                    OnTagChanged(EventArgs.Empty);
                }
            }
        }

        public String Text
        {
            get
            {
                return p_Text;
            }
            set
            {
                // While the current text is null or empty, every assignment raises TextChanged,
                // even String.Empty again. Otherwise the string comparison is ordinal, so "OK" to
                // "ok" is a change and assigning null to non-empty text is too.
                if (String.IsNullOrEmpty(p_Text) || !p_Text.Equals(value))
                {
                    p_Text = value;
                    Invalidate();
                    OnTextChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean UnderDevelopment
        {
            get
            {
                return p_UnderDevelopment;
            }
            set
            {
                // Stored and announced only; nothing in this class reads it.
                if (!p_UnderDevelopment.Equals(value))
                {
                    p_UnderDevelopment = value;
                    OnUnderDevelopmentChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean Visible
        {
            get
            {
                return p_Visible;
            }
            set
            {
                if (!p_Visible.Equals(value))
                {
                    p_Visible = value;
                    // Repaints the same padded area whether the control is shown or hidden, so the
                    // owner redraws that region either way.
                    Invalidate();
                    OnVisibleChanged(EventArgs.Empty);
                }
            }
        }

        public Boolean VisibleState
        {
            get
            {
                return p_VisibleState;
            }
            set
            {
                if (!p_VisibleState.Equals(value))
                {
                    p_VisibleState = value;
                    OnVisibleStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Takes the control out of the owner's VirtualControls and adds it back through Add, while
        /// SendToBack uses Insert at index 0 for the other end of the list. With no owner nothing
        /// happens.
        /// </summary>
        public virtual void BringToFront()
        {
            if (p_Owner != null)
            {
                // Remove clears p_Owner; Add puts the control back into the owner kept here.
                Object owner = p_Owner;
                if (p_Owner is VirtualUserControl)
                {
                    ((VirtualUserControl)p_Owner).VirtualControls.Remove(this);
                    ((VirtualUserControl)owner).VirtualControls.Add(this);
                }

                if (p_Owner is VirtualPanel)
                {
                    ((VirtualPanel)p_Owner).VirtualControls.Remove(this);
                    ((VirtualPanel)owner).VirtualControls.Add(this);
                }

                if (p_Owner is VirtualCategory)
                {
                    ((VirtualCategory)p_Owner).VirtualControls.Remove(this);
                    ((VirtualCategory)owner).VirtualControls.Add(this);
                }

                if (p_Owner is VirtualAlert)
                {
                    ((VirtualAlert)p_Owner).VirtualControls.Remove(this);
                    ((VirtualAlert)owner).VirtualControls.Add(this);
                }

                if (p_Owner is VirtualIDCard)
                {
                    ((VirtualIDCard)p_Owner).VirtualControls.Remove(this);
                    ((VirtualIDCard)owner).VirtualControls.Add(this);
                }

                if (p_Owner is VirtualLocation)
                {
                    ((VirtualLocation)p_Owner).VirtualControls.Remove(this);
                    ((VirtualLocation)owner).VirtualControls.Add(this);
                }
            }
        }

        /// <summary>
        /// In this base class the block guarded by Visible and non-empty bounds is empty, so a
        /// plain VirtualControl draws nothing; overrides supply the drawing.
        /// </summary>
        public virtual void Draw(Graphics g, Point offset)
        {
            if (p_Visible && !p_Bounds.IsEmpty)
            {
            }
        }

        /// <summary>
        /// Same guard as Draw with an empty body: the base class draws no shadow.
        /// </summary>
        public virtual void DrawShadow(Graphics g, Point offset)
        {
            if (p_Visible && !p_Bounds.IsEmpty)
            {
            }
        }

        /// <summary>
        /// Refuses first when the owner is one of the container types and is disabled, then when
        /// this control is disabled, hidden or has empty bounds.
        /// </summary>
        public virtual bool HitTest(MouseEventArgs e)
        {
            Rectangle parentRect = new Rectangle();
            Rectangle hitTestRect = new Rectangle();

            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            if (!p_Enabled || !p_Visible || p_Bounds.IsEmpty)
            {
                return false;
            }

            // Category and alert owners hold bounds relative to themselves: with the owner at
            // (50,100) and bounds (10,5,20,20), the tested rectangle is (60,105,20,20), so a mouse
            // at (65,110) hits and one at (15,10) misses. Other owners test the stored bounds
            // directly.
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl)
                {
                    return p_Bounds.Contains(new Point(e.X, e.Y));
                }
                else if (p_Owner is VirtualPanel)
                {
                    return p_Bounds.Contains(new Point(e.X, e.Y));
                }
                else if (p_Owner is VirtualCategory)
                {
                    parentRect = ((VirtualCategory)p_Owner).GetBounds();
                    hitTestRect = new Rectangle(parentRect.X + p_Bounds.X, parentRect.Y + p_Bounds.Y, p_Bounds.Width, p_Bounds.Height);
                    return hitTestRect.Contains(new Point(e.X, e.Y));
                }
                else if (p_Owner is VirtualAlert)
                {
                    parentRect = ((VirtualAlert)p_Owner).GetBounds();
                    hitTestRect = new Rectangle(parentRect.X + p_Bounds.X, parentRect.Y + p_Bounds.Y, p_Bounds.Width, p_Bounds.Height);
                    return hitTestRect.Contains(new Point(e.X, e.Y));
                }
                else if (p_Owner is VirtualIDCard)
                {
                    return p_Bounds.Contains(new Point(e.X, e.Y));
                }
                else if (p_Owner is VirtualLocation)
                {
                    return p_Bounds.Contains(new Point(e.X, e.Y));
                }
            }

            // Rectangle.Contains includes the left and top edges and excludes the right and bottom
            // ones: bounds at X 10 with width 20 accept x from 10 to 29.
            return p_Bounds.Contains(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Requests a repaint of the bounds grown by the padding. Bounds (10,20,100,30) with
        /// padding left 2, top 3, right 4, bottom 5 give (8,17,106,38).
        /// </summary>
        public virtual void Invalidate()
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl)
                {
                    ((VirtualUserControl)p_Owner).Invalidate(new Rectangle(p_Bounds.X - p_Padding.Left, p_Bounds.Y - p_Padding.Top, p_Bounds.Width + (p_Padding.Left + p_Padding.Right), p_Bounds.Height + (p_Padding.Top + p_Padding.Bottom)));

                    // When the shared platform check reports Linux, the owner's Update is called
                    // right after the invalidate request.
                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualUserControl)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualCategoryPanel)
                {
                    ((VirtualCategoryPanel)p_Owner).Invalidate(new Rectangle(p_Bounds.X - p_Padding.Left, p_Bounds.Y - p_Padding.Top, p_Bounds.Width + (p_Padding.Left + p_Padding.Right), p_Bounds.Height + (p_Padding.Top + p_Padding.Bottom)));

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualCategoryPanel)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualPanel)
                {
                    ((VirtualPanel)p_Owner).Invalidate(new Rectangle(p_Bounds.X - p_Padding.Left, p_Bounds.Y - p_Padding.Top, p_Bounds.Width + (p_Padding.Left + p_Padding.Right), p_Bounds.Height + (p_Padding.Top + p_Padding.Bottom)));

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualPanel)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualCategory)
                {
                    ((VirtualCategory)p_Owner).Invalidate();
                }
                else if (p_Owner is VirtualAlert)
                {
                    ((VirtualAlert)p_Owner).Invalidate();
                }
                else if (p_Owner is VirtualIDCard)
                {
                    ((VirtualIDCard)p_Owner).Invalidate();

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualIDCard)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualLocation)
                {
                    ((VirtualLocation)p_Owner).Invalidate();
                }
            }
        }

        /// <summary>
        /// Passes the caller's rectangle through unchanged, with no padding added. Category, alert
        /// and location owners ignore it and are invalidated as a whole, while ID-card owners
        /// receive it.
        /// </summary>
        public virtual void Invalidate(Rectangle bounds)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl)
                {
                    ((VirtualUserControl)p_Owner).Invalidate(bounds);

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualUserControl)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualCategoryPanel)
                {
                    ((VirtualCategoryPanel)p_Owner).Invalidate(bounds);

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualCategoryPanel)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualPanel)
                {
                    ((VirtualPanel)p_Owner).Invalidate(bounds);

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualPanel)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualCategory)
                {
                    ((VirtualCategory)p_Owner).Invalidate();
                }
                else if (p_Owner is VirtualAlert)
                {
                    ((VirtualAlert)p_Owner).Invalidate();
                }
                else if (p_Owner is VirtualIDCard)
                {
                    ((VirtualIDCard)p_Owner).Invalidate(bounds);

                    if (RensaRix.Shared.Platform.IsLinux)
                    {
                        ((VirtualIDCard)p_Owner).Update();
                    }
                }
                else if (p_Owner is VirtualLocation)
                {
                    ((VirtualLocation)p_Owner).Invalidate();
                }
            }
        }

        /// <summary>
        /// Removes the control and reinserts it at index 0 of the owner's VirtualControls, the
        /// opposite end from where BringToFront's Add places it. With no owner nothing happens.
        /// </summary>
        public virtual void SendToBack()
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl)
                {
                    ((VirtualUserControl)p_Owner).VirtualControls.Remove(this);
                    ((VirtualUserControl)p_Owner).VirtualControls.Insert(0, this);
                }

                if (p_Owner is VirtualPanel)
                {
                    ((VirtualPanel)p_Owner).VirtualControls.Remove(this);
                    ((VirtualPanel)p_Owner).VirtualControls.Insert(0, this);
                }

                if (p_Owner is VirtualCategory)
                {
                    ((VirtualCategory)p_Owner).VirtualControls.Remove(this);
                    ((VirtualCategory)p_Owner).VirtualControls.Insert(0, this);
                }

                if (p_Owner is VirtualAlert)
                {
                    ((VirtualAlert)p_Owner).VirtualControls.Remove(this);
                    ((VirtualAlert)p_Owner).VirtualControls.Insert(0, this);
                }

                if (p_Owner is VirtualIDCard)
                {
                    ((VirtualIDCard)p_Owner).VirtualControls.Remove(this);
                    ((VirtualIDCard)p_Owner).VirtualControls.Insert(0, this);
                }

                if (p_Owner is VirtualLocation)
                {
                    ((VirtualLocation)p_Owner).VirtualControls.Remove(this);
                    ((VirtualLocation)p_Owner).VirtualControls.Insert(0, this);
                }
            }
        }

        /// <summary>
        /// Updates each of the four values that differ, then raises LocationChanged once if X or Y
        /// changed and SizeChanged once if width or height changed, location first. Going from
        /// (0,0,10,10) to (0,5,10,20) raises one of each. Unlike the Location and Size setters, it
        /// does not call Invalidate.
        /// </summary>
        public virtual void SetBounds(int x, int y, int width, int height)
        {
            Boolean location = false;
            Boolean size = false;

            if (x != p_Bounds.X)
            {
                p_Bounds.X = x;
                location = true;
            }

            if (y != p_Bounds.Y)
            {
                p_Bounds.Y = y;
                location = true;
            }

            if (width != p_Bounds.Width)
            {
                p_Bounds.Width = width;
                size = true;
            }

            if (height != p_Bounds.Height)
            {
                p_Bounds.Height = height;
                size = true;
            }

            if (location)
            {
                OnLocationChanged(EventArgs.Empty);
            }

            if (size)
            {
                OnSizeChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Internal Methods

        internal virtual bool KeyDownProc(KeyEventArgs e)
        {
            // The same disabled-owner chain heads every Proc method: a disabled container of a
            // known type blocks input to all its controls.
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            // Keyboard input goes to the focused control, so there is no hit test, only the
            // enabled, focused and visible checks. Returning true reports that KeyDown was raised.
            if (!p_Enabled || !p_Focused || !p_Visible)
            {
                return false;
            }

            OnKeyDown(e);

            return true;
        }

        internal virtual bool KeyPressProc(KeyPressEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            if (!p_Enabled || !p_Focused || !p_Visible)
            {
                return false;
            }

            // A carriage return is routed to EnterPressed only, so KeyPress handlers never see
            // Enter; its KeyDown and KeyUp still arrive through the other Procs.
            if (e.KeyChar == '\r')
            {
                OnEnterPressed(e);
            }
            else
            {
                OnKeyPress(e);
            }

            return true;
        }

        internal virtual bool KeyUpProc(KeyEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            // Same gate as KeyDownProc: an unfocused control gets no KeyUp even if it received the
            // KeyDown.
            if (!p_Enabled || !p_Focused || !p_Visible)
            {
                return false;
            }

            OnKeyUp(e);

            return true;
        }

        internal virtual bool MouseClickProc(MouseEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            // Unlike the keyboard Procs, a click does not require focus.
            if (!p_Enabled || !p_Visible)
            {
                return false;
            }

            // A click normally counts only when a press was recorded on this control and the
            // release point is inside. A VirtualButton whose text is exactly "Confirm" (ordinal,
            // case-sensitive) counts without a recorded press.
            bool defHitTest = p_IsMouseDown;

            if (this is VirtualButton && p_Text.Equals("Confirm"))
            {
                defHitTest = true;
            }

            // The non-short-circuit '&' evaluates HitTest even when no press was recorded, which
            // matters only if an override of HitTest has side effects.
            if (HitTest(e) & defHitTest)
            {
                if (p_Clickable)
                {
                    if (e.Button.Equals(MouseButtons.Left))
                    {
                        OnMouseClick(e);
                    }
                }

                // Returns true for any hit, so a right click, or a click on a non-clickable
                // control, is still claimed even though no event is raised.
                return true;
            }

            return false;
        }

        internal virtual Boolean MouseDownProc(MouseEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            if (!p_Enabled || !p_Visible)
            {
                return false;
            }

            // Needs the pointer inside, no press already recorded, and IsMouseOver already set by
            // a hover move, so a press with no prior move over the control is not taken.
            if (HitTest(e) && !p_IsMouseDown && p_IsMouseOver)
            {
                // Focus is requested before the press is recorded, so siblings lose focus and the
                // owner is raised before MouseDown handlers run; for a non-focusable control the
                // request is ignored and the press still proceeds.
                Focused = true;
                IsMouseDown = true;
                OnMouseDown(e);

                return true;
            }

            return false;
        }

        internal virtual Boolean MouseLeaveProc(MouseEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            if (!p_Enabled || !p_Visible)
            {
                return false;
            }

            // Handles only the pointer being outside the bounds, with the same three cases as
            // MouseMoveProc's outside branch; inside the bounds it returns false.
            if (!HitTest(e))
            {
                // With a button held after a press here, the press is kept and only hover is
                // dropped, and the drag continues as MouseMove events.
                if (e.Button != MouseButtons.None && p_IsMouseDown)
                {
                    IsMouseOver = false;
                    OnMouseMove(e);

                    return true;
                }
                else if (p_IsMouseDown)
                {
                    // Reaching this branch with IsMouseDown set means the first test failed, so
                    // e.Button is None, the press is cleared, and the release that happened
                    // elsewhere is reported as MouseUp.
                    if (e.Button == MouseButtons.None)
                    {
                        IsMouseDown = false;
                    }

                    IsMouseOver = false;
                    OnMouseUp(e);

                    return true;
                }
                else if (p_IsMouseOver)
                {
                    if (e.Button == MouseButtons.None)
                    {
                        IsMouseDown = false;
                    }

                    IsMouseOver = false;
                    OnMouseLeave(e);

                    return true;
                }
            }

            return false;
        }

        internal virtual bool MouseMoveProc(MouseEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            if (!p_Enabled || !p_Visible)
            {
                return false;
            }

            if (HitTest(e))
            {
                // The first move inside with no button held sets hover and raises MouseEnter;
                // later moves while hovering or pressed raise MouseMove.
                if (e.Button == MouseButtons.None && !p_IsMouseOver)
                {
                    IsMouseOver = true;
                    OnMouseEnter(e);
                }
                else if (p_IsMouseDown || p_IsMouseOver)
                {
                    OnMouseMove(e);
                }

                // Entering with a button held and no press recorded here raises nothing but still
                // returns true. After dragging out and back in with the button held, IsMouseOver
                // stays false until a move with no button.
                return true;
            }
            else
            {
                // Outside the bounds: a held drag keeps the press and raises MouseMove, a recorded
                // press with no button clears it and raises MouseUp, and a plain hover raises
                // MouseLeave.
                if (e.Button != MouseButtons.None && p_IsMouseDown)
                {
                    IsMouseOver = false;
                    OnMouseMove(e);

                    return true;
                }
                else if (p_IsMouseDown)
                {
                    if (e.Button == MouseButtons.None)
                    {
                        IsMouseDown = false;
                    }

                    IsMouseOver = false;
                    OnMouseUp(e);

                    return true;
                }
                else if (p_IsMouseOver)
                {
                    if (e.Button == MouseButtons.None)
                    {
                        IsMouseDown = false;
                    }

                    IsMouseOver = false;
                    OnMouseLeave(e);

                    return true;
                }
            }

            return false;
        }

        internal virtual Boolean MouseUpProc(MouseEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            if (!p_Enabled || !p_Visible)
            {
                return false;
            }

            // A release counts only inside the bounds after a press recorded here; a release
            // outside is cleared later, when a move or leave sees IsMouseDown with no button held.
            if (HitTest(e) && p_IsMouseDown)
            {
                IsMouseDown = false;
                OnMouseUp(e);

                return true;
            }

            return false;
        }

        internal virtual Boolean MouseWheelProc(MouseEventArgs e)
        {
            if (p_Owner != null)
            {
                if (p_Owner is VirtualUserControl && !((VirtualUserControl)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualPanel && !((VirtualPanel)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualCategory && !((VirtualCategory)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualAlert && !((VirtualAlert)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualIDCard && !((VirtualIDCard)p_Owner).Enabled)
                {
                    return false;
                }
                else if (p_Owner is VirtualLocation && !((VirtualLocation)p_Owner).Enabled)
                {
                    return false;
                }
            }

            // Wheel input goes to the focused control rather than the one under the pointer, so
            // there is no hit test.
            if (!p_Enabled || !p_Focused || !p_Visible)
            {
                return false;
            }

            // A zero delta is not consumed, leaving the caller free to offer it elsewhere.
            if (e.Delta != 0)
            {
                OnMouseWheel(e);
                return true;
            }

            return false;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Each On method raises its event only when a handler is attached, passing this control as
        /// sender.
        /// </summary>
        protected virtual void OnAlignmentChanged(EventArgs e)
        {
            if (AlignmentChanged != null)
            {
                AlignmentChanged(this, e);
            }
        }

        protected virtual void OnBackColorChanged(EventArgs e)
        {
            if (BackColorChanged != null)
            {
                BackColorChanged(this, e);
            }
        }

        protected virtual void OnClickableChanged(EventArgs e)
        {
            if (ClickableChanged != null)
            {
                ClickableChanged(this, e);
            }
        }

        protected virtual void OnDisabledColorChanged(EventArgs e)
        {
            if (DisabledColorChanged != null)
            {
                DisabledColorChanged(this, e);
            }
        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
            if (EnabledChanged != null)
            {
                EnabledChanged(this, e);
            }
        }

        protected virtual void OnEnabledStateChanged(EventArgs e)
        {
            if (EnabledStateChanged != null)
            {
                EnabledStateChanged(this, e);
            }
        }

        /// <summary>
        /// Receives the KeyPressEventArgs from KeyPressProc typed as EventArgs.
        /// </summary>
        protected virtual void OnEnterPressed(EventArgs e)
        {
            if (EnterPressed != null)
            {
                EnterPressed(this, e);
            }
        }

        protected virtual void OnFocusableChanged(EventArgs e)
        {
            if (FocusableChanged != null)
            {
                FocusableChanged(this, e);
            }
        }

        protected virtual void OnFocusedChanged(EventArgs e)
        {
            if (FocusedChanged != null)
            {
                FocusedChanged(this, e);
            }
        }

        protected virtual void OnFontChanged(EventArgs e)
        {
            if (FontChanged != null)
            {
                FontChanged(this, e);
            }
        }

        protected virtual void OnForeColorChanged(EventArgs e)
        {
            if (ForeColorChanged != null)
            {
                ForeColorChanged(this, e);
            }
        }

        protected virtual void OnImageChanged(EventArgs e)
        {
            if (ImageChanged != null)
            {
                ImageChanged(this, e);
            }
        }

        protected virtual void OnImageOffsetChanged(EventArgs e)
        {
            if (ImageOffsetChanged != null)
            {
                ImageOffsetChanged(this, e);
            }
        }

        protected virtual void OnIsMouseDownChanged(EventArgs e)
        {
            if (IsMouseDownChanged != null)
            {
                IsMouseDownChanged(this, e);
            }
        }

        protected virtual void OnIsMouseOverChanged(EventArgs e)
        {
            if (IsMouseOverChanged != null)
            {
                IsMouseOverChanged(this, e);
            }
        }

        /// <summary>
        /// Raised only through KeyDownProc, after the enabled, focused and visible checks.
        /// </summary>
        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        protected virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (KeyPress != null)
            {
                KeyPress(this, e);
            }
        }

        protected virtual void OnKeyUp(KeyEventArgs e)
        {
            if (KeyUp != null)
            {
                KeyUp(this, e);
            }
        }

        protected virtual void OnLocationChanged(EventArgs e)
        {
            if (LocationChanged != null)
            {
                LocationChanged(this, e);
            }
        }

        /// <summary>
        /// Raised only for the left button, from MouseClickProc.
        /// </summary>
        protected virtual void OnMouseClick(MouseEventArgs e)
        {
            if (MouseClick != null)
            {
                MouseClick(this, e);
            }
        }

        /// <summary>
        /// By the time this runs the control has requested focus and IsMouseDown is already true.
        /// </summary>
        protected virtual void OnMouseDown(MouseEventArgs e)
        {
            if (MouseDown != null)
            {
                MouseDown(this, e);
            }
        }

        protected virtual void OnMouseEnter(MouseEventArgs e)
        {
            if (MouseEnter != null)
            {
                MouseEnter(this, e);
            }
        }

        protected virtual void OnMouseLeave(MouseEventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(this, e);
            }
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                MouseMove(this, e);
            }
        }

        /// <summary>
        /// Raised both for a release inside the bounds and for a release noticed later outside
        /// them, so the pointer position may be outside the bounds.
        /// </summary>
        protected virtual void OnMouseUp(MouseEventArgs e)
        {
            if (MouseUp != null)
            {
                MouseUp(this, e);
            }
        }

        protected virtual void OnMouseWheel(MouseEventArgs e)
        {
            if (MouseWheel != null)
            {
                MouseWheel(this, e);
            }
        }

        /// <summary>
        /// Can fire with Owner null, when an owner is cleared or when null is assigned while none
        /// was stored.
        /// </summary>
        protected virtual void OnOwnerChanged(EventArgs e)
        {
            if (OwnerChanged != null)
            {
                OwnerChanged(this, e);
            }
        }

        protected virtual void OnPaddingChanged(EventArgs e)
        {
            if (PaddingChanged != null)
            {
                PaddingChanged(this, e);
            }
        }

        protected virtual void OnScaleImageChanged(EventArgs e)
        {
            if (ScaleImageChanged != null)
            {
                ScaleImageChanged(this, e);
            }
        }

        /// <summary>
        /// Raised by both the Size setter and SetBounds; only the setter also requests a repaint.
        /// </summary>
        protected virtual void OnSizeChanged(EventArgs e)
        {
            if (SizeChanged != null)
            {
                SizeChanged(this, e);
            }
        }

        protected virtual void OnTagChanged(EventArgs e)
        {
            if (TagChanged != null)
            {
                TagChanged(this, e);
            }
        }

        /// <summary>
        /// May fire even when the text did not change, when the stored text was empty or null.
        /// </summary>
        protected virtual void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        protected virtual void OnUnderDevelopmentChanged(EventArgs e)
        {
            if (UnderDevelopmentChanged != null)
            {
                UnderDevelopmentChanged(this, e);
            }
        }

        protected virtual void OnVisibleChanged(EventArgs e)
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, e);
            }
        }

        /// <summary>
        /// This event is the only reaction to VisibleState in this class; drawing and input follow
        /// Visible instead.
        /// </summary>
        protected virtual void OnVisibleStateChanged(EventArgs e)
        {
            if (VisibleStateChanged != null)
            {
                VisibleStateChanged(this, e);
            }
        }

        #endregion
    }
}
