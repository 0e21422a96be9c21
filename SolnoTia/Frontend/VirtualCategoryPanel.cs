namespace SolnoTia.Frontend
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using RensaRix.Shared;
    using SolnoTia.Backend;
    using SolnoTia.Properties;

    /// <summary>
    /// The panel shows one mode at a time, picked by the first non-empty list in this order:
    /// categories, alerts, threats, all locations, and otherwise the child-control screens
    /// (networks, port, key and port-save). Draw, UpdateBounds and every key and mouse handler test
    /// the lists in this same order, so a new mode or a change of precedence has to be made in all
    /// of them together. Networks are dispatched input after the location lists, but they are drawn
    /// only on the child-control screen that shows the "Off (Connect Manually)" control.
    /// </summary>
    public class VirtualCategoryPanel : VirtualPanel
    {
        #region Private structures

        /// <summary>
        /// Contains the values of this control's scroll states.
        /// </summary>
        private enum ScrollStates
        {
            /// <summary>
            /// No action.
            /// </summary>
            None,
            /// <summary>
            /// The mouse button is being held down.
            /// </summary>
            MouseDown,
            /// <summary>
            /// The control is scrolling.
            /// </summary>
            Scrolling
        }

        #endregion Private structures

        #region Private declarations

        private VirtualItemCollection p_Alerts;

        private VirtualItemCollection p_Categories;

        /// <summary>
        /// The fastest location.
        /// </summary>
        private VirtualLocation p_FastestLocation;

        /// <summary>
        /// The location last confirmed with the Confirm button. It is null until a location is
        /// confirmed or assigned.
        /// </summary>
        private VirtualLocation p_CurrentLocation;

        private bool p_DrawControls;

        private VirtualItemCollection p_Favorites;

        private Color p_GlowColor;

        /// <summary>
        /// Most loops read entries with an "as VirtualLocation" cast and skip entries of any other
        /// type. Filter and some drawing loops expect every entry to be a VirtualLocation.
        /// </summary>
        private VirtualItemCollection p_LocationsAll;

        /// <summary>
        /// While non-empty, these search results replace the fastest, favourite and full location
        /// sections in drawing, layout and input.
        /// </summary>
        private VirtualItemCollection p_LocationsFiltered;

        private VirtualItemCollection p_Networks;

        /// <summary>
        /// Gates only the property-changed events. The added and removed events of the item
        /// collections fire regardless of this flag.
        /// </summary>
        private bool p_RaiseEvents;

        private VirtualLocation p_SelectedLocation;

        private VirtualItemCollection p_Threats;

        /// <summary>
        /// Hit-tested before every list in the mouse handlers and drawn after all of them, so it
        /// wins wherever it overlaps a row.
        /// </summary>
        private VirtualButton p_ButtonConfirm;

        /// <summary>
        /// A flag representing an event in which the button confirm button is enabled.
        /// </summary>
        private bool p_ButtonEnabled;

        /// <summary>
        /// The point where the mouse button went down.
        /// </summary>
        private Point p_MouseDownPoint1;

        /// <summary>
        /// The second point where the mouse button went down.
        /// </summary>
        private Point p_MouseDownPoint2;

        /// <summary>
        /// The previously saved point.
        /// </summary>
        private Point p_SavedPoint;

        /// <summary>
        /// The current scroll state.
        /// </summary>
        private ScrollStates p_ScrollState;

        #endregion Private declarations

        #region Event declarations

        /// <summary>
        /// Occurs when an item is added to the panel's collection of alerts.
        /// </summary>
        public event VirtualItemEventHandler AlertAdded;

        /// <summary>
        /// Occurs when an item is removed from the panel's collection of alerts.
        /// </summary>
        public event VirtualItemEventHandler AlertRemoved;

        /// <summary>
        /// Occurs before the control receives mouse input.
        /// </summary>
        public event VirtualBoolEventHandler BeforeMouseWheel;

        /// <summary>
        /// Occurs when an item is added to this control's collection of categories.
        /// </summary>
        public event VirtualItemEventHandler CategoryAdded;

        /// <summary>
        /// Occurs when an item is removed from this control's collection of categories.
        /// </summary>
        public event VirtualItemEventHandler CategoryRemoved;

        [Description("Occurs when the CurrentLocation property has been changed."), Category("Property Changed")]
        public event EventHandler CurrentLocationChanged;

        [Description("Occurs when the DrawControls property has been changed."), Category("Property Changed")]
        public event EventHandler DrawControlsChanged;

        /// <summary>
        /// Occurs when an exclusion is added.
        /// </summary>
        public event VirtualItemEventHandler ExclusionAdded;

        /// <summary>
        /// Occurs when an exclusion is removed.
        /// </summary>
        public event VirtualItemEventHandler ExclusionRemoved;

        /// <summary>
        /// Occurs when an item is added to this control's collection of favorites.
        /// </summary>
        public event VirtualItemEventHandler FavoriteAdded;

        /// <summary>
        /// Occurs when an item is removed from this control's collection of favorites.
        /// </summary>
        public event VirtualItemEventHandler FavoriteRemoved;

        [Description("Occurs when the GlowColor property has been changed."), Category("Property Changed")]
        public event EventHandler GlowColorChanged;

        /// <summary>
        /// Occurs when an item is added to this control's collection of all locations.
        /// </summary>
        public event VirtualItemEventHandler LocationAllAdded;

        /// <summary>
        /// Occurs when an item is removed from this control's collection of all locations.
        /// </summary>
        public event VirtualItemEventHandler LocationAllRemoved;

        /// <summary>
        /// Occurs when an item is added to this control's collection of filtered locations.
        /// </summary>
        public event VirtualItemEventHandler LocationFilteredAdded;

        /// <summary>
        /// Occurs when an item is removed from this control's collection of filtered locations.
        /// </summary>
        public event VirtualItemEventHandler LocationFilteredRemoved;

        /// <summary>
        /// Occurs when an item is added to this control's collection of networks.
        /// </summary>
        public event VirtualItemEventHandler NetworkAdded;

        /// <summary>
        /// Occurs when an item is removed from this control's collection of networks.
        /// </summary>
        public event VirtualItemEventHandler NetworkRemoved;

        [Description("Occurs when the RaiseEvents property has been changed."), Category("Property Changed")]
        public event EventHandler RaiseEventsChanged;

        [Description("Occurs when the SelectedLocation property has been changed."), Category("Property Changed")]
        public event EventHandler SelectedLocationChanged;

        /// <summary>
        /// Occurs when an item is added to this control's collection of threats.
        /// </summary>
        public event VirtualItemEventHandler ThreatAdded;

        /// <summary>
        /// Occurs when an item is removed from this control's collection of threats.
        /// </summary>
        public event VirtualItemEventHandler ThreatRemoved;

        #endregion Event declarations

        #region Public properties

        public VirtualItemCollection Alerts { get { return this.p_Alerts; } }

        public VirtualItemCollection Categories { get { return this.p_Categories; } }

        /// <summary>
        /// Gets or sets a value indicating whether to draw any controls within this panel.
        /// </summary>
        public bool DrawControls
        {
            get
            {
                return this.p_DrawControls;
            }
            set
            {
                // Invalidate runs only on a real change, so repeated assignments of the same value
                // do not repaint.
                if (!this.p_DrawControls.Equals(value))
                {
                    this.p_DrawControls = value;

                    this.Invalidate(false, true);

                    if (this.p_RaiseEvents) { this.OnDrawControlsChanged(EventArgs.Empty); }
                }
            }
        }

        public VirtualLocation FastestLocation { get { return this.p_FastestLocation; } }

        public VirtualLocation CurrentLocation
        {
            get
            {
                return this.p_CurrentLocation;
            }
            set
            {
                // When no location is current yet, any assignment goes through and raises the
                // event, null included. Otherwise the event fires only when Equals reports a
                // difference.
                if (this.p_CurrentLocation == null || !this.p_CurrentLocation.Equals(value))
                {
                    this.p_CurrentLocation = value;

                    if (this.p_RaiseEvents) { this.OnCurrentLocationChanged(EventArgs.Empty); }
                }
            }
        }

        public VirtualItemCollection Favorites { get { return this.p_Favorites; } }

        /// <summary>
        /// Gets or sets the color used for the glowing effect whenever scrolling is being performed.
        /// </summary>
        public Color GlowColor
        {
            get
            {
                return this.p_GlowColor;
            }
            set
            {
                if (!this.p_GlowColor.Equals(value))
                {
                    this.p_GlowColor = value;

                    // A new glow colour repaints the panel so an active glow shows the change at
                    // once.
                    this.Invalidate();

                    if (this.p_RaiseEvents) { this.OnGlowColorChanged(EventArgs.Empty); }
                }
            }
        }

        public VirtualItemCollection LocationsAll { get { return this.p_LocationsAll; } }

        public VirtualItemCollection LocationsFiltered { get { return this.p_LocationsFiltered; } }

        public VirtualItemCollection Networks { get { return this.p_Networks; } }

        /// <summary>
        /// Gets or sets a boolean representing whether to raise events.
        /// </summary>
        public bool RaiseEvents
        {
            get
            {
                return this.p_RaiseEvents;
            }
            set
            {
                if (!this.p_RaiseEvents.Equals(value))
                {
                    this.p_RaiseEvents = value;

                    // RaiseEventsChanged always fires, even when events are being turned off. The
                    // other property-changed events are gated by this flag. Collection added and
                    // removed events never are.
                    this.OnRaiseEventsChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// SelectedLocation is the location the user has picked but not yet confirmed.
        /// CurrentLocation becomes equal to it only when the Confirm button is clicked.
        /// </summary>
        public VirtualLocation SelectedLocation
        {
            get
            {
                return this.p_SelectedLocation;
            }
            set
            {
                // When nothing is selected yet, any assignment goes through, null included.
                // Setting null twice in a row therefore repeats the layout and raises
                // SelectedLocationChanged again.
                if (this.p_SelectedLocation == null || !this.p_SelectedLocation.Equals(value))
                {
                    this.p_SelectedLocation = value;

                    this.UpdateBounds();

                    // The button starts from the ButtonEnabled flag. The cases below only ever
                    // turn it off: it is off when both locations are null, and off when the
                    // selection has the same country name as the current location. Every other
                    // case keeps the flag's value.
                    bool en = this.p_ButtonEnabled;

                    if (this.p_CurrentLocation != null)
                    {
                        if (this.p_SelectedLocation != null)
                        {
                            // The match is an ordinal, case-sensitive comparison of Country.Name,
                            // not object identity. A different VirtualLocation whose country has
                            // the same name still counts as already current and disables Confirm.
                            if (this.p_CurrentLocation.Country.Name.Equals(this.p_SelectedLocation.Country.Name)) { en = false; }
                        }
                        else { en = this.p_ButtonEnabled; }
                    }
                    else
                    {
                        if (this.p_SelectedLocation != null) { en = this.p_ButtonEnabled; }
                        else { en = false; }
                    }

                    // A disabled Confirm button is shown in the default button colour lightened by
                    // 50. The constructor and Clear use the same lightened colour for the initial
                    // and reset state.
                    if (en) { this.p_ButtonConfirm.BackColor = Global.DefaultButtonColor; }
                    else { this.p_ButtonConfirm.BackColor = Global.Lighten(Global.DefaultButtonColor, 50); }

                    this.p_ButtonConfirm.Enabled = en;
                    // The button is brought to the front so it stays above the location rows it
                    // overlaps.
                    this.p_ButtonConfirm.BringToFront();

                    // ButtonEnabled acts as a one-shot suppression. Setting it to false before
                    // assigning SelectedLocation keeps Confirm disabled for that one change, and
                    // it is turned back on here afterwards.
                    this.p_ButtonEnabled = true;

                    this.Invalidate();

                    if (this.p_RaiseEvents) { this.OnSelectedLocationChanged(EventArgs.Empty); }
                }
            }
        }

        public VirtualItemCollection Threats { get { return this.p_Threats; } }

        public VirtualButton ButtonConfirm { get { return this.p_ButtonConfirm; } }

        /// <summary>
        /// Gets or sets a flag representing whether the Confirm button can ever be enabled.
        /// </summary>
        public bool ButtonEnabled
        {
            get
            {
                return this.p_ButtonEnabled;
            }
            set
            {
                if (!this.p_ButtonEnabled.Equals(value))
                {
                    this.p_ButtonEnabled = value;
                }
            }
        }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the VirtualCategoryPanel class.
        /// </summary>
        public VirtualCategoryPanel()
        {
            try
            {
                this.Amount = 0.25F;

                this.p_Alerts = new VirtualItemCollection(this);
                this.p_Alerts.ItemAdded += this.p_Alerts_ItemAdded;
                this.p_Alerts.ItemRemoved += this.p_Alerts_ItemRemoved;

                this.p_Categories = new VirtualItemCollection(this);
                this.p_Categories.ItemAdded += this.p_Categories_ItemAdded;
                this.p_Categories.ItemRemoved += this.p_Categories_ItemRemoved;

                // The fastest entry is a synthetic country named "Fastest" with empty id, code and
                // state and no flag image.
                this.p_FastestLocation = new VirtualLocation(new Country(string.Empty,
                    "Fastest",
                    string.Empty,
                    string.Empty,
                    null));

                this.p_CurrentLocation = null;

                this.p_DrawControls = true;

                this.p_Favorites = new VirtualItemCollection(this);
                this.p_Favorites.ItemAdded += this.p_Favorites_ItemAdded;
                this.p_Favorites.ItemRemoved += this.p_Favorites_ItemRemoved;

                this.p_GlowColor = Global.DisabledColor;

                this.p_LocationsAll = new VirtualItemCollection(this);
                this.p_LocationsAll.ItemAdded += this.p_LocationsAll_ItemAdded;
                this.p_LocationsAll.ItemRemoved += this.p_LocationsAll_ItemRemoved;

                this.p_LocationsFiltered = new VirtualItemCollection(this);
                this.p_LocationsFiltered.ItemAdded += this.p_LocationsFiltered_ItemAdded;
                this.p_LocationsFiltered.ItemRemoved += this.p_LocationsFiltered_ItemRemoved;

                this.p_Networks = new VirtualItemCollection(this);
                this.p_Networks.ItemAdded += this.p_Networks_ItemAdded;
                this.p_Networks.ItemRemoved += this.p_Networks_ItemRemoved;

                this.p_RaiseEvents = true;

                this.p_SelectedLocation = null;

                this.p_Threats = new VirtualItemCollection(this);
                this.p_Threats.ItemAdded += this.p_Threats_ItemAdded;
                this.p_Threats.ItemRemoved += this.p_Threats_ItemRemoved;

                this.p_ButtonConfirm = new VirtualButton();
                // The Confirm button starts hidden and disabled, in the lightened colour. Clear
                // restores this same state.
                this.p_ButtonConfirm.BackColor = Global.Lighten(Global.DefaultButtonColor, 50);
                this.p_ButtonConfirm.ClearBackground = true;
                this.p_ButtonConfirm.Default = true;
                this.p_ButtonConfirm.DisabledColor = Color.White;
                this.p_ButtonConfirm.DrawBackground = true;
                this.p_ButtonConfirm.Enabled = false;
                this.p_ButtonConfirm.ForeColor = Color.White;
                this.p_ButtonConfirm.Image = Properties.Resources.Check2;
                this.p_ButtonConfirm.MouseClick += p_ButtonConfirm_MouseClick;
                this.p_ButtonConfirm.Text = "Confirm";
                this.p_ButtonConfirm.Visible = false;
                // The button is added as a virtual control, so Draw paints it after the lists.
                this.VirtualControls.Add(this.p_ButtonConfirm);

                // Starting with the flag on means the first selection can enable Confirm unless
                // the other conditions in SelectedLocation turn it off.
                this.p_ButtonEnabled = true;
                this.p_MouseDownPoint1 = new Point();
                this.p_MouseDownPoint2 = new Point();
                this.p_SavedPoint = new Point();
                this.p_ScrollState = ScrollStates.None;
            }
            catch { }
        }

        #endregion Constructors

        #region Methods

        #region Public methods

        /// <summary>
        /// Performs the drawing operations of this control.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            // The panel is painted into an off-screen buffer, rendered into a bitmap, and then
            // drawn onto g with Alpha applied. This applies translucency to the whole panel at
            // once instead of to each item. The buffered flag is passed as true whenever Alpha is
            // below 1.
            try
            {
                #region Remove
                // Hidden, fully transparent or zero-sized panels return before any allocation. A
                // bitmap with a zero width or height cannot be created.
                if (!this.Visible || this.Alpha.Equals(0) || this.Bounds.IsEmpty) { return; }
                #endregion Remove

                // Initialize variables.
                Rectangle rect = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);

                // Set quality and smoothing mode
                Global.AdjustGraphicsParams(g);

                // Create buffered graphics.
                using (BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(g, rect))
                {
                    // Create bitmap.
                    using (Bitmap b = new Bitmap(rect.Width, rect.Height, bg.Graphics))
                    {
                        // Create graphics so control can draw onto bitmap.
                        using (Graphics gb = Graphics.FromImage(b))
                        {
                            // Set quality and smoothing mode
                            Global.AdjustGraphicsParams(bg.Graphics);

                            // Draw buffer.
                            this.Draw(bg.Graphics, offset, (this.Alpha < 1 ? true : false));

                            // Render onto graphics.
                            bg.Render(gb);

                            // Draw image to parent after its been drawn into graphics.
                            Global.DrawImage(g, b, rect, Color.White, this.Alpha, rect.Width, rect.Height);
                        }
                    }
                }
            }
            catch (Win32Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), "Win32 exception: " + ex.Message, false, false, false, "Draw", false);
            }
            catch (Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Performs the drawing operations of this control.
        /// </summary>
        public override void Draw(Graphics g, Point offset, bool buffered)
        {
            try
            {
                // Create the event arguments.
                VirtualDrawEventArgs e = new VirtualDrawEventArgs(g, offset, buffered);

                // Create the parent.
                VirtualUserControl ui = this.Parent as VirtualUserControl;

                // Create rectangles.
                RectangleF rect2 = new RectangleF();
                RectangleF rect3 = new RectangleF();

                // Create booleans.
                bool scroll = false;

                // Create floats.
                float max = 0.75F;

                // Create integers.
                int xx = 0;

                if (ui != null)
                {
                    scroll = ui.VerticalScroll.Visible || ui.HorizontalScroll.Visible;
                }

                // Draw base.
                base.Draw(g, offset, buffered);

                this.OnBeforeDraw(e);

                // With DrawControls off, only the base panel is painted, and the before-draw and
                // after-draw events still fire.
                if (this.p_DrawControls)
                {
                    if (this.p_Categories.Count > 0)
                    {
                        // All shadows are drawn before any item. This way a shadow never covers an
                        // item drawn before it. The alert and threat branches follow the same
                        // two-pass order.
                        foreach (VirtualCategory item in this.p_Categories)
                        {
                            item.DrawShadow(g, offset);
                        }

                        foreach (VirtualCategory item in this.p_Categories)
                        {
                            item.Draw(g, offset);
                        }
                    }
                    else if (this.p_Alerts.Count > 0)
                    {
                        foreach (VirtualAlert item in this.p_Alerts)
                        {
                            item.DrawShadow(g, offset);
                        }

                        foreach (VirtualAlert item in this.p_Alerts)
                        {
                            item.Draw(g, offset);
                        }
                    }
                    else if (this.p_Threats.Count > 0)
                    {
                        foreach (VirtualAlert item in this.p_Threats)
                        {
                            item.DrawShadow(g, offset);
                        }

                        foreach (VirtualAlert item in this.p_Threats)
                        {
                            item.Draw(g, offset);
                        }
                    }
                    else if (this.p_LocationsAll.Count > 0)
                    {
                        if (ui != null)
                        {
                            if (this.Controls.Count > 0)
                            {
                                // AutoScrollPosition.Y is zero or negative. The search box
                                // background spans y 85 to 126, so once the view has scrolled more
                                // than 125 px it is entirely above the visible area and is not
                                // drawn.
                                Point co = ui.AutoScrollPosition;

                                // Draw an opaque background.
                                if (co.Y > -125)
                                {
                                    // The search box background uses the first child control's
                                    // back colour. The branch is reached only when at least one
                                    // child control exists, so index 0 is present.
                                    using (SolidBrush bkBrush = new SolidBrush(this.Controls[0].BackColor))
                                    {
                                        Global.FillRoundedRectangle(g, new Rectangle(offset.X + 20, offset.Y + 85, this.Width - 44, 41), bkBrush, 40);
                                    }

                                    g.DrawImage(Resources.Search, offset.X + 33, offset.Y + 94, Resources.Search.Width, Resources.Search.Height);
                                }
                            }

                            // The list starts 136 px down, below the search box. UpdateBounds adds
                            // the same 136, and every section height in this branch must match
                            // UpdateBounds. For example, with the fastest row at 50 px, two
                            // favourites of 50 px and ten locations of 50 px, the list ends at 136
                            // + 30 + 50 + 30 + 100 + 30 + 500 = 876, and UpdateBounds sets the
                            // height to 876 + 74 = 950.
                            xx += 136;

                            if (this.p_LocationsFiltered.Count > 0)
                            {
                                // A non-empty filtered list replaces the normal sections
                                // completely. Only the search results header and its rows are
                                // drawn. The header itself is skipped once the view has scrolled
                                // more than 160 px.
                                Point co = ui.AutoScrollPosition;

                                // Check if this item is visible.
                                if (co.Y > -160)
                                {
                                    // Draw the header.
                                    Global.DrawString(g,
                                    string.Format("Search results ({0})", this.p_LocationsFiltered.Count),
                                    ui.Font,
                                    Color.Black,
                                    new Rectangle(offset.X + 20, offset.Y + xx, this.Width - 20, 30),
                                    StringAlignment.Near,
                                    StringAlignment.Center,
                                    true,
                                    true);
                                }

                                // Each header takes 30 px, drawn or not. UpdateBounds counts it
                                // the same way.
                                xx += 30;

                                // Loop through each item in the array.
                                foreach (VirtualLocation item in this.p_LocationsFiltered)
                                {
                                    // Draw the item.
                                    item.Draw(g, new Point(offset.X, offset.Y + xx));

                                    // Add the height of the item.
                                    xx += item.Height;
                                }
                            }
                            else
                            {
                                Point co = ui.AutoScrollPosition;

                                // Check if this item is visible.
                                if (co.Y > -160)
                                {
                                    // Draw the header.
                                    Global.DrawString(g,
                                    "Automatic location",
                                    ui.Font,
                                    Color.Black,
                                    new Rectangle(offset.X + 20, offset.Y + xx, this.Width - 20, 30),
                                    StringAlignment.Near,
                                    StringAlignment.Center,
                                    true,
                                    true);
                                }

                                // The fastest entry is kept outside LocationsAll. It is always
                                // drawn first, under the "Automatic location" header, whenever no
                                // search results are shown.
                                xx += 30;

                                // Draw the fastest location.
                                this.p_FastestLocation.Draw(g, new Point(
                                    offset.X,
                                    offset.Y + xx));

                                // Add the height of the item.
                                xx += this.p_FastestLocation.Height;

                                if (this.p_Favorites.Count > 0)
                                {
                                    // Draw the header.
                                    Global.DrawString(g,
                                    string.Format("Favorites ({0})", this.p_Favorites.Count),
                                    ui.Font,
                                    Color.Black,
                                    new Rectangle(offset.X + 20, offset.Y + xx, this.Width - 20, 30),
                                    StringAlignment.Near,
                                    StringAlignment.Center,
                                    true,
                                    true);

                                    xx += 30;

                                    // Loop through each item in the array.
                                    foreach (VirtualLocation item in this.p_Favorites)
                                    {
                                        // Draw the item.
                                        item.Draw(g, new Point(offset.X, offset.Y + xx));

                                        // Add the height of the item.
                                        xx += item.Height;
                                    }
                                }

                                // The header test counts favourites within LocationsAll. The
                                // header is hidden when every location is a favourite, but the
                                // loop below still draws each entry of LocationsAll.
                                if ((this.p_LocationsAll.Count - this.p_Favorites.Count) > 0)
                                {
                                    // Draw the header.
                                    Global.DrawString(g,
                                    "All locations",
                                    ui.Font,
                                    Color.Black,
                                    new Rectangle(offset.X + 20, offset.Y + xx, this.Width - 20, 30),
                                    StringAlignment.Near,
                                    StringAlignment.Center,
                                    true,
                                    true);
                                }

                                // The 30 px for the "All locations" header is reserved even when
                                // the header is not drawn. This keeps the row positions equal to
                                // the heights UpdateBounds sums.
                                xx += 30;

                                // Loop through each item in the array.
                                foreach (VirtualLocation item in this.p_LocationsAll)
                                {
                                    // Draw the item.
                                    item.Draw(g, new Point(offset.X, offset.Y + xx));

                                    // Add the height of the item.
                                    xx += item.Height;
                                }
                            }
                        }
                    }
                    else if (this.Controls.Count > 0)
                    {
                        // Create booleans.
                        bool off = false;
                        bool port = false;
                        bool vkey = false;
                        bool vport = false;

                        Color bColor = Color.White;

                        // A disabled panel draws the port card in the system control colour
                        // instead of white. The key and port-save cards stay white either way.
                        if (!this.Enabled)
                        {
                            bColor = SystemColors.Control;
                        }

                        // Loop through each control in the array.
                        foreach (Control item in this.Controls)
                        {
                            // Check if this item is a valid reference.
                            if (item is ListView && item.Visible)
                            {
                                // A visible ListView among the child controls marks the port
                                // screen. It is found independently of the virtual control
                                // captions checked next.
                                port = true;
                                break;
                            }
                        }

                        // Loop through each control in the array.
                        foreach (VirtualControl item in this.VirtualControls)
                        {
                            // The key and port screens are recognised by the exact caption of a
                            // visible virtual control. Renaming "Off (Connect Manually)", "Verify
                            // key" or "Save port" changes which screen is drawn. Only the first
                            // matching control in VirtualControls order counts.
                            if (item.Text.Equals("Off (Connect Manually)") && item.Visible)
                            {
                                off = true;
                                break;
                            }
                            else if (item.Text.Equals("Verify key") && item.Visible)
                            {
                                vkey = true;
                                break;
                            }
                            else if (item.Text.Equals("Save port") && item.Visible)
                            {
                                vport = true;
                                break;
                            }
                        }

                        // Screen precedence is off, then port, then key verification, then port
                        // saving. When a ListView is visible but a "Verify key" control is also
                        // found, the port screen wins.
                        if (off)
                        {
                            // xx is still 0 here, so every network receives the same origin at the
                            // panel offset.
                            if (this.p_Networks.Count > 0)
                            {
                                // Loop through each item in the array.
                                foreach (VirtualNetwork item in this.p_Networks)
                                {
                                    // Draw the item.
                                    item.Draw(g, new Point(offset.X, offset.Y + xx));
                                }
                            }
                        }
                        else if (port)
                        {
                            // Create the rectangle shape.
                            rect2 = new Rectangle(offset.X - 20, offset.Y + 138, 664, 554);
                            rect3 = new Rectangle(offset.X + 20, offset.Y + 170, this.Width - 37, 428);

                            // Draw the shadow.
                            Global.DrawShadow(g, rect2, Color.FromArgb(35, Color.Black), 20);

                            // Draw the shape.
                            using (SolidBrush p = new SolidBrush(bColor))
                            {
                                Global.FillRoundedRectangle(g, rect3, p, 16);
                            }
                        }
                        else if (vkey)
                        {
                            // Create the rectangle shape.
                            rect2 = new Rectangle(offset.X - 20, offset.Y + 150, 664, 420);
                            rect3 = new Rectangle(offset.X + 20, offset.Y + 170, this.Width - 37, 370);
                            // The icon tile is 56 px square at x 273, so its centre sits at 273 +
                            // 28 = 301, about the middle of a 600 px panel. The icon is drawn 10
                            // px inside the tile.
                            Rectangle rect4 = new Rectangle(offset.X + 273, offset.Y + 200, 56, 56);

                            // Draw the shadow.
                            Global.DrawShadow(g, rect2, Color.FromArgb(35, Color.Black), 20);

                            // Draw the shape.
                            Global.FillRoundedRectangle(g, rect3, Brushes.White, 16);

                            using (SolidBrush p = new SolidBrush(Color.FromArgb(30, Global.LogoColor_Green)))
                            {
                                Global.FillRoundedRectangle(g, rect4, p, 16);
                            }

                            // Draw the image.
                            Global.DrawImage(g, Resources.Key, new Rectangle(offset.X + 283, offset.Y + 210, Resources.Key.Width, Resources.Key.Height), Global.LogoColor_Green, 1, 0, 0);
                        }
                        else if (vport)
                        {
                            // Create the rectangle shape.
                            rect2 = new Rectangle(offset.X - 20, offset.Y + 150, 664, 320);
                            rect3 = new Rectangle(offset.X + 20, offset.Y + 170, this.Width - 37, 290);
                            Rectangle rect4 = new Rectangle(offset.X + 273, offset.Y + 200, 56, 56);

                            // Draw the shadow.
                            Global.DrawShadow(g, rect2, Color.FromArgb(35, Color.Black), 20);

                            // Draw the shape.
                            Global.FillRoundedRectangle(g, rect3, Brushes.White, 16);

                            using (SolidBrush p = new SolidBrush(Global.ControlColorLight))
                            {
                                Global.FillRoundedRectangle(g, rect4, p, 16);
                            }

                            // Draw the image.
                            Global.DrawImage(g, Resources.Port, new Rectangle(offset.X + 283, offset.Y + 210, Resources.Port.Width, Resources.Port.Height), Color.Gray, 0.5F, 0, 0);
                        }
                        else
                        {
                            // The empty-state messages depend on the panel's Text starting with
                            // "Alerts" or "Terminated". Other captions show nothing when the lists
                            // are empty. These lines read the parent's font, so they need a
                            // parent.
                            if (this.p_Alerts.Count.Equals(0) && this.Text.StartsWith("Alerts"))
                            {
                                Global.DrawString(g, "There are no alerts right now.", this.Parent.Font, Color.Black, new Rectangle(offset.X + 20, offset.Y + 385, Width - 40, 32), StringAlignment.Center, StringAlignment.Center, true, true);
                            }
                            else if (this.p_Threats.Count.Equals(0) && this.Text.StartsWith("Terminated"))
                            {
                                Global.DrawString(g, "There are no threats right now.", this.Parent.Font, Color.Black, new Rectangle(offset.X + 20, offset.Y + 385, Width - 40, 32), StringAlignment.Center, StringAlignment.Center, true, true);
                            }
                        }
                    }
                    
                    // The glow appears only during an active drag, and only when the parent shows
                    // a scrollbar. Without a scrollbar a drag would have nothing to move.
                    if ((!this.p_SavedPoint.IsEmpty && this.p_ScrollState.Equals(ScrollStates.Scrolling)) && scroll)
                    {
                        // The glow is a 120 px circle centred on the press point in panel
                        // coordinates, 60 px to each side.
                        Rectangle rect = new Rectangle(this.p_MouseDownPoint1.X - 60, this.p_MouseDownPoint1.Y - 60, 120, 120);

                        // Create the PathGradientBrush for this panel.
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            path.AddEllipse(rect);

                            using (PathGradientBrush pthGrBrush = new PathGradientBrush(path))
                            {
                                pthGrBrush.CenterColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(max, 1.0F, 0xFF, "")), this.p_GlowColor);

                                // The edge colour has zero alpha, so the glow fades from the
                                // centre colour to fully transparent at the rim.
                                pthGrBrush.SurroundColors = new Color[] { Color.FromArgb(0, this.p_GlowColor) };

                                g.FillPath(pthGrBrush, path);
                            }
                        }
                    }

                    #region Controls

                    // Loop through each control.
                    foreach (VirtualControl item in this.VirtualControls)
                    {
                        // Virtual controls, including the Confirm button, are drawn after all
                        // lists so they appear on top of the rows they overlap.
                        item.Draw(g, offset);
                    }

                    #endregion Controls
                }

                // Raise an event.
                this.OnAfterDraw(e);
            }
            catch (Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), ex, false, true, true, "Draw");
            }
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Raises the AlphaChanged event.
        /// </summary>
        protected override void OnAlphaChanged(EventArgs e)
        {
            try
            {
                // Loop through each category in the array.
                for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                {
                    this.p_Categories[i].Alpha = this.Alpha;
                }

                // Loop through each location in the array.
                for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                {
                    this.p_Alerts[i].Alpha = this.Alpha;
                }

                // Loop through each location in the array.
                for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                {
                    this.p_Threats[i].Alpha = this.Alpha;
                }

                // Loop through each location in the array.
                for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                {
                    this.p_Favorites[i].Alpha = this.Alpha;
                }

                // Loop through each location in the array.
                for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                {
                    // Entries of LocationsAll that are not VirtualLocation are skipped. The other
                    // lists are indexed directly.
                    VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                    if (location != null)
                    {
                        location.Alpha = this.Alpha;
                    }
                }

                // Loop through each location in the array.
                for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                {
                    this.p_LocationsFiltered[i].Alpha = this.Alpha;
                }

                // Loop through each network in the array.
                for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                {
                    this.p_Networks[i].Alpha = this.Alpha;
                }

                base.OnAlphaChanged(e);
            }
            catch { }
        }

        /// <summary>
        /// Raises the EnabledChanged event.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            try
            {
                // Loop through each category in the array.
                for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                {
                    this.p_Categories[i].Enabled = this.Enabled;
                }

                // Loop through each location in the array.
                for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                {
                    this.p_Alerts[i].Enabled = this.Enabled;
                }

                // Loop through each location in the array.
                for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                {
                    this.p_Threats[i].Enabled = this.Enabled;
                }

                // The fastest entry is outside the location lists, so it has to be enabled and
                // disabled separately.
                this.p_FastestLocation.Enabled = this.Enabled;

                // Loop through each location in the array.
                for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                {
                    this.p_Favorites[i].Enabled = this.Enabled;
                }

                // Loop through each location in the array.
                for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                {
                    VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                    if (location != null)
                    {
                        location.Enabled = this.Enabled;
                    }
                }

                // Loop through each location in the array.
                for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                {
                    this.p_LocationsFiltered[i].Enabled = this.Enabled;
                }

                // Loop through each network in the array.
                for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                {
                    this.p_Networks[i].Enabled = this.Enabled;
                }

                base.OnEnabledChanged(e);
            }
            catch { }
        }

        /// <summary>
        /// Raises the KeyDown event.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                // Key input goes only to the active mode's list. Items are tried from last to
                // first, matching the drawing order in which later items are on top, and the first
                // item that handles the key ends the search.
                if (this.p_Categories.Count > 0)
                {
                    // Loop through each category in descending order.
                    for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Categories[i].KeyDownProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Alerts.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Alerts[i].KeyDownProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Threats.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Threats[i].KeyDownProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_LocationsAll.Count > 0)
                {
                    // Display the countries that match the search term.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_LocationsFiltered[i].KeyDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // In location mode a handled key on the fastest entry does not end
                        // dispatch. Favourites and then all locations still get the key, and one
                        // item in each group may handle it. Each group stops only its own loop.
                        if (this.p_FastestLocation.KeyDownProc(e))
                        {
                            handled = true;
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Favorites[i].KeyDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                        {
                            // Create the location.
                            VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                            // Check if this item contains the specified location.
                            if (location != null && location.KeyDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                else if (this.p_Networks.Count > 0)
                {
                    // Loop through each network in descending order.
                    for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified network.
                        if (this.p_Networks[i].KeyDownProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    // The base handler runs only when no item took the key.
                    base.OnKeyDown(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the KeyPress event.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                // Character 27 is Escape. It closes the form that hosts the parent UI and returns
                // before any item or the base handler sees the key. If the parent is not a
                // VirtualUserControl, or its parent is not a Form, Escape is swallowed with no
                // effect.
                if (e.KeyChar == 27)
                {
                    VirtualUserControl ui = this.Parent as VirtualUserControl;

                    if (ui != null)
                    {
                        // Close the active UI.
                        Form form = ui.Parent as Form;

                        if (form != null)
                        {
                            form.Close();
                        }
                    }

                    return;
                }

                if (this.p_Categories.Count > 0)
                {
                    // Loop through each category in descending order.
                    for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Categories[i].KeyPressProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Alerts.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Alerts[i].KeyPressProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Threats.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Threats[i].KeyPressProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_LocationsAll.Count > 0)
                {
                    // Display the countries that match the search term.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_LocationsFiltered[i].KeyPressProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (this.p_FastestLocation.KeyPressProc(e))
                        {
                            handled = true;
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Favorites[i].KeyPressProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                        {
                            // Create the location.
                            VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                            // Check if this item contains the specified location.
                            if (location != null && location.KeyPressProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                else if (this.p_Networks.Count > 0)
                {
                    // Loop through each network in descending order.
                    for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified network.
                        if (this.p_Networks[i].KeyPressProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnKeyPress(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the KeyUp event.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                if (this.p_Categories.Count > 0)
                {
                    // Loop through each category in descending order.
                    for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Categories[i].KeyUpProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Alerts.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Alerts[i].KeyUpProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Threats.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Threats[i].KeyUpProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_LocationsAll.Count > 0)
                {
                    // Display the countries that match the search term.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_LocationsFiltered[i].KeyUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (this.p_FastestLocation.KeyUpProc(e))
                        {
                            handled = true;
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Favorites[i].KeyUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                        {
                            // Create the location.
                            VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                            // Check if this item contains the specified location.
                            if (location != null && location.KeyUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                else if (this.p_Networks.Count > 0)
                {
                    // Loop through each network in descending order.
                    for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified network.
                        if (this.p_Networks[i].KeyUpProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnKeyUp(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the MouseClick event.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                // Check if the current location is the visible confirm button.
                if (this.p_ButtonConfirm.Visible && this.p_ButtonConfirm.Bounds.Contains(e.Location))
                {
                    // A click over the visible Confirm button goes to the button alone. No list
                    // item sees it, even where the button covers a row.
                    if (this.p_ButtonConfirm.MouseClickProc(e))
                    {
                        handled = true;
                    }
                }
                else if (this.p_Categories.Count > 0)
                {
                    // Loop through each category in descending order.
                    for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Categories[i].MouseClickProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Alerts.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Alerts[i].MouseClickProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Threats.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Threats[i].MouseClickProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_LocationsAll.Count > 0)
                {
                    // Display the countries that match the search term.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_LocationsFiltered[i].MouseClickProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (this.p_FastestLocation.MouseClickProc(e))
                        {
                            handled = true;
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Favorites[i].MouseClickProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                        {
                            // Create the location.
                            VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                            // Check if this item contains the specified location.
                            if (location != null && location.MouseClickProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                else if (this.p_Networks.Count > 0)
                {
                    // Loop through each network in descending order.
                    for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified network.
                        if (this.p_Networks[i].MouseClickProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.Controls.Count > 0)
                {
                    // Define a variable representing a combo box.
                    VirtualComboBox obj = null;

                    // Loop through each control in the array.
                    foreach (VirtualControl item in this.VirtualControls)
                    {
                        // Check if this item is a valid reference.
                        if (item is VirtualComboBox)
                        {
                            // Only the first combo box among the virtual controls is considered.
                            obj = item as VirtualComboBox;
                            break;
                        }
                    }

                    if (obj != null && obj.Pushed)
                    {
                        // A click outside an open combo box closes it and re-syncs SelectedIndex
                        // to the item whose text equals the shown text. If no item matches, the
                        // index stays as it was. The click stays unhandled, so the base handler
                        // still runs.
                        if (!obj.Bounds.Contains(e.Location))
                        {
                            int i = 0;

                            obj.Pushed = false;
                            obj.UpdateBounds();

                            foreach (string item in obj.Items)
                            {
                                if (obj.Text.Equals(item))
                                {
                                    obj.SelectedIndex = i;
                                    break;
                                }

                                i++;
                            }
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnMouseClick(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the MouseDown event.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                // Check if the current location is the visible confirm button.
                if (this.p_ButtonConfirm.Visible && this.p_ButtonConfirm.Bounds.Contains(e.Location))
                {
                    // A press on the visible Confirm button is marked handled without being passed
                    // to the button or the base class. It also does not arm drag scrolling. The
                    // button acts on MouseUp and MouseClick instead.
                    handled = true;
                }
                else
                {
                    // Check if the key is being pushed.
                    if (e.Button.Equals(MouseButtons.Left))
                    {
                        // Two press points are kept. Point1 is in panel coordinates and centres
                        // the glow in Draw. Point2 is in screen coordinates and is the reference
                        // for the 10 px drag threshold in OnMouseMove.
                        this.p_MouseDownPoint1 = e.Location;
                        this.p_MouseDownPoint2 = Cursor.Position;

                        // The saved point starts at the press position. The first scroll step is
                        // then the distance from the press.
                        this.p_SavedPoint = Cursor.Position;

                        // Only the left button arms drag scrolling. Other buttons still reach the
                        // items below.
                        this.p_ScrollState = ScrollStates.MouseDown;
                    }

                    if (this.p_Categories.Count > 0)
                    {
                        // Loop through each category in descending order.
                        for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Categories[i].MouseDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Alerts.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Alerts[i].MouseDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Threats.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Threats[i].MouseDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_LocationsAll.Count > 0)
                    {
                        // Display the countries that match the search term.
                        if (this.p_LocationsFiltered.Count > 0)
                        {
                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_LocationsFiltered[i].MouseDownProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (this.p_FastestLocation.MouseDownProc(e))
                            {
                                handled = true;
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_Favorites[i].MouseDownProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                            {
                                // Create the location.
                                VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                                // Check if this item contains the specified location.
                                if (location != null && location.MouseDownProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }

                        // The location rows are repainted on every press in location mode, whether
                        // or not a row took the press, so press feedback appears at once.
                        this.Invalidate(false, true);
                    }
                    else if (this.p_Networks.Count > 0)
                    {
                        // Loop through each network in descending order.
                        for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified network.
                            if (this.p_Networks[i].MouseDownProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnMouseDown(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the MouseLeave event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // If the visible Confirm button reports the leave as handled, the lists get no leave
            // notice and MousePoint keeps its last value.
            try
            {
                // Create boolean.
                bool handled = false;

                // Check if the confirm button has handled this event.
                if (this.p_ButtonConfirm.Visible && this.p_ButtonConfirm.MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                {
                    handled = true;
                }
                else
                {
                    // Set the mouse point to invalid.
                    this.MousePoint = new Point(-1, -1);

                    // MousePoint is set to (-1, -1) before this point, and items receive synthetic
                    // arguments at (-1, -1). Both lie outside every item, so all hover states are
                    // cleared.
                    if (this.p_Categories.Count > 0)
                    {
                        // Loop through each category in descending order.
                        for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Categories[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Alerts.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Alerts[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Threats.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Threats[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_LocationsAll.Count > 0)
                    {
                        // Display the countries that match the search term.
                        if (this.p_LocationsFiltered.Count > 0)
                        {
                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_LocationsFiltered[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (this.p_FastestLocation.MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_Favorites[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                                {
                                    handled = true;
                                    break;
                                }
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                            {
                                // Create the location.
                                VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                                // Check if this item contains the specified location.
                                if (location != null && location.MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (this.p_Networks.Count > 0)
                    {
                        // Loop through each network in descending order.
                        for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified network.
                            if (this.p_Networks[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                
                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnMouseLeave(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the MouseMove event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While the cursor is over the Confirm button, every location row gets a leave notice
            // so no row stays highlighted underneath the button. The button first has its hover
            // reset by the leave call and is then given the move.
            try
            {
                // Create boolean.
                bool handled = false;

                // Define a variable representing the parent UI.
                VirtualUserControl ui = (this.Parent as VirtualUserControl);

                // Check if the current location is the visible confirm button.
                if (this.p_ButtonConfirm.Visible && this.p_ButtonConfirm.Bounds.Contains(e.Location))
                {
                    // Check if the mouse leave of other controls has handled this event.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_LocationsFiltered[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (this.p_FastestLocation.MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                        {
                            handled = true;
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Favorites[i].MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                        {
                            // Create the location.
                            VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                            // Check if this item contains the specified location.
                            if (location != null && location.MouseLeaveProc(new MouseEventArgs(MouseButtons.None, -1, -1, -1, -1)))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }

                    this.p_ButtonConfirm.MouseLeaveProc(e);

                    if (this.p_ButtonConfirm.MouseMoveProc(e))
                    {
                        handled = true;
                    }
                }
                else
                {
                    // Set the mouse point.
                    this.MousePoint = e.Location;

                    // Outside the button, the button's hover is cleared on every move before any
                    // drag or item handling.
                    this.p_ButtonConfirm.MouseLeaveProc(e);

                    switch (this.p_ScrollState)
                    {
                        case ScrollStates.MouseDown:
                            // Dragging starts only after the cursor moves more than 10 px
                            // vertically from the press, measured in screen coordinates. For a
                            // press at screen Y 400, a move to 411 starts scrolling and a move to
                            // 405 does not. The return keeps that first move from reaching the
                            // items.
                            if (Cursor.Position.Y < (this.p_MouseDownPoint2.Y - 10) || Cursor.Position.Y > (this.p_MouseDownPoint2.Y + 10))
                            {
                                this.p_ScrollState = ScrollStates.Scrolling;
                                return;
                            }
                            break;
                        case ScrollStates.Scrolling:
                            if (ui != null)
                            {
                                // The drag is measured against the last applied position in screen
                                // coordinates. Screen coordinates keep the delta independent of
                                // the panel moving under the cursor as it scrolls.
                                int savedY = this.p_SavedPoint.Y;

                                if (!savedY.Equals(Cursor.Position.Y))
                                {
                                    // An empty saved point is the "no drag in progress" marker
                                    // that OnMouseUp writes. No scroll delta is computed from it.
                                    if (!this.p_SavedPoint.IsEmpty)
                                    {
                                        int delta = Cursor.Position.Y - this.p_SavedPoint.Y;

                                        UI sourceUI = ui as UI;

                                        if (sourceUI != null && delta != 0)
                                        {
                                            // Lock the window to suspend drawing.
                                            Global.LockWindow(sourceUI);

                                            // The AutoScrollPosition getter reports the offset as
                                            // a negative number, while the setter takes a positive
                                            // one, hence Math.Abs. For example, with the view
                                            // scrolled 300 px the getter gives -300. Dragging down
                                            // by 20 px then sets 280, so the content follows the
                                            // cursor.
                                            sourceUI.AutoScrollPosition = new Point(0, Math.Abs(sourceUI.AutoScrollPosition.Y) - delta);
                                            // The saved point moves only after the scroll has been
                                            // applied. Each later move then applies just the
                                            // distance since the previous one, not since the
                                            // press.
                                            this.p_SavedPoint = Cursor.Position;

                                            this.UpdateBounds();
                                            sourceUI.UpdateBounds(true);

                                            // Passing null releases the lock taken above. It has
                                            // to run even when the scroll does not change, or the
                                            // window would stay frozen.
                                            Global.LockWindow(null);

                                            this.Invalidate(false, true);
                                        }

                                        // While a drag is active and the cursor has moved, the
                                        // event stops here. Items get no hover updates and the
                                        // base handler does not run, even when the parent is not a
                                        // UI and nothing scrolled.
                                        return;
                                    }
                                }
                            }
                            break;
                    }

                    if (this.p_Categories.Count > 0)
                    {
                        // Loop through each network in the array.
                        for (int i = 0; i < this.p_Categories.Count; i++)
                        {
                            // Hover is cleared on every item before the move is offered from last
                            // to first. Only the topmost item under the cursor keeps a hover state
                            // after each move.
                            this.p_Categories[i].MouseLeaveProc(e);
                        }

                        // Loop through each category in descending order.
                        for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                        {
                            if (this.p_Categories[i].MouseMoveProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Alerts.Count > 0)
                    {
                        // Loop through each network in the array.
                        for (int i = 0; i < this.p_Alerts.Count; i++)
                        {
                            this.p_Alerts[i].MouseLeaveProc(e);
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Alerts[i].MouseMoveProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Threats.Count > 0)
                    {
                        // Loop through each network in the array.
                        for (int i = 0; i < this.p_Threats.Count; i++)
                        {
                            this.p_Threats[i].MouseLeaveProc(e);
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Threats[i].MouseMoveProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_LocationsAll.Count > 0)
                    {
                        // Display the countries that match the search term.
                        if (this.p_LocationsFiltered.Count > 0)
                        {
                            // Loop through each network in the array.
                            for (int i = 0; i < this.p_LocationsFiltered.Count; i++)
                            {
                                this.p_LocationsFiltered[i].MouseLeaveProc(e);
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_LocationsFiltered[i].MouseMoveProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // The fastest entry is handled like the other rows: hover is cleared
                            // first and then the move is offered. A hit on it does not stop
                            // favourites and the full list from being offered the move.
                            this.p_FastestLocation.MouseLeaveProc(e);

                            if (this.p_FastestLocation.MouseMoveProc(e))
                            {
                                handled = true;
                            }

                            // Loop through each network in the array.
                            for (int i = 0; i < this.p_Favorites.Count; i++)
                            {
                                this.p_Favorites[i].MouseLeaveProc(e);
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_Favorites[i].MouseMoveProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }

                            // Loop through each network in the array.
                            for (int i = 0; i < this.p_LocationsAll.Count; i++)
                            {
                                VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                                if (location != null)
                                {
                                    location.MouseLeaveProc(e);
                                }
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                            {
                                // Create the location.
                                VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                                // Check if this item contains the specified location.
                                if (location != null && location.MouseMoveProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (this.p_Networks.Count > 0)
                    {
                        // Loop through each network in the array.
                        for (int i = 0; i < this.p_Networks.Count; i++)
                        {
                            this.p_Networks[i].MouseLeaveProc(e);
                        }

                        // Loop through each network in descending order.
                        for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified network.
                            if (this.p_Networks[i].MouseMoveProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                
                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnMouseMove(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the MouseUp event.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                // Check if the current location is the visible confirm button.
                if (this.p_ButtonConfirm.Visible && this.p_ButtonConfirm.Bounds.Contains(e.Location))
                {
                    this.p_SavedPoint = new Point();
                    this.p_ScrollState = ScrollStates.None;

                    if (this.p_ButtonConfirm.MouseUpProc(e))
                    {
                        handled = true;
                    }
                }
                else
                {
                    // Releasing outside the Confirm button ends any press or drag. Resetting to
                    // empty points also clears the glow condition in Draw.
                    this.p_MouseDownPoint1 = new Point();
                    this.p_MouseDownPoint2 = new Point();

                    this.p_SavedPoint = new Point();

                    this.p_ScrollState = ScrollStates.None;

                    if (this.p_Categories.Count > 0)
                    {
                        // Loop through each category in descending order.
                        for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Categories[i].MouseUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Alerts.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Alerts[i].MouseUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_Threats.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Threats[i].MouseUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else if (this.p_LocationsAll.Count > 0)
                    {
                        // Display the countries that match the search term.
                        if (this.p_LocationsFiltered.Count > 0)
                        {
                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_LocationsFiltered[i].MouseUpProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (this.p_FastestLocation.MouseUpProc(e))
                            {
                                handled = true;
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                            {
                                // Check if this item contains the specified location.
                                if (this.p_Favorites[i].MouseUpProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }

                            // Loop through each location in descending order.
                            for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                            {
                                // Create the location.
                                VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                                // Check if this item contains the specified location.
                                if (location != null && location.MouseUpProc(e))
                                {
                                    handled = true;
                                    break;
                                }
                            }
                        }

                        // A release can change a location row's height, for example by expanding
                        // it, so the panel height and the Confirm button position are recomputed
                        // after every release in location mode.
                        this.UpdateBounds();
                    }
                    else if (this.p_Networks.Count > 0)
                    {
                        // Loop through each network in descending order.
                        for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified network.
                            if (this.p_Networks[i].MouseUpProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnMouseUp(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Raises the MouseWheel event.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            try
            {
                // Create boolean.
                bool handled = false;

                // Check if the current location is the visible confirm button.
                if (this.p_ButtonConfirm.Visible && this.p_ButtonConfirm.Bounds.Contains(e.Location))
                {
                    // The wheel goes to the Confirm button only while the cursor is over it.
                    // Otherwise BeforeMouseWheel is asked first, before any list.
                    if (this.p_ButtonConfirm.MouseWheelProc(e))
                    {
                        handled = true;
                    }
                }
                else if (!this.OnBeforeMouseWheel(e))
                {
                    // A false result from BeforeMouseWheel ends the handler here. The return also
                    // skips the base call at the end.
                    handled = true;
                    return;
                }
                else if (this.p_Categories.Count > 0)
                {
                    // Loop through each category in descending order.
                    for (int i = this.p_Categories.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Categories[i].MouseWheelProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Alerts.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Alerts.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Alerts[i].MouseWheelProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_Threats.Count > 0)
                {
                    // Loop through each location in descending order.
                    for (int i = this.p_Threats.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified location.
                        if (this.p_Threats[i].MouseWheelProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }
                else if (this.p_LocationsAll.Count > 0)
                {
                    // Display the countries that match the search term.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsFiltered.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_LocationsFiltered[i].MouseWheelProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (this.p_FastestLocation.MouseWheelProc(e))
                        {
                            handled = true;
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_Favorites.Count - 1; i >= 0; i--)
                        {
                            // Check if this item contains the specified location.
                            if (this.p_Favorites[i].MouseWheelProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }

                        // Loop through each location in descending order.
                        for (int i = this.p_LocationsAll.Count - 1; i >= 0; i--)
                        {
                            // Create the location.
                            VirtualLocation location = this.p_LocationsAll[i] as VirtualLocation;

                            // Check if this item contains the specified location.
                            if (location != null && location.MouseWheelProc(e))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                }
                else if (this.p_Networks.Count > 0)
                {
                    // Loop through each network in descending order.
                    for (int i = this.p_Networks.Count - 1; i >= 0; i--)
                    {
                        // Check if this item contains the specified network.
                        if (this.p_Networks[i].MouseWheelProc(e))
                        {
                            handled = true;
                            break;
                        }
                    }
                }

                // Check if this event has been handled.
                if (!handled)
                {
                    base.OnMouseWheel(e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Keeps the scroll position when a child control is activated.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            // DisplayRectangle.Location is the current scroll offset. Returning it tells the
            // scrolling logic to stay where it is when a child control gets focus.
            return this.DisplayRectangle.Location;
        }

        /// <summary>
        /// Raises the AlertAdded event.
        /// </summary>
        protected virtual void OnAlertAdded(VirtualItemEventArgs e)
        {
            if (this.AlertAdded != null)
            {
                this.AlertAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the AlertRemoved event.
        /// </summary>
        protected virtual void OnAlertRemoved(VirtualItemEventArgs e)
        {
            if (this.AlertRemoved != null)
            {
                this.AlertRemoved(this, e);
            }
        }

        /// <summary>
        /// Raises the BeforeMouseWheel event.
        /// </summary>
        protected virtual bool OnBeforeMouseWheel(EventArgs e)
        {
            // With no subscriber this returns true and the panel processes the wheel itself. A
            // subscriber returns false to block the wheel, which neither the items nor the base
            // class then receive.
            return this.BeforeMouseWheel == null || this.BeforeMouseWheel(this, e);
        }

        /// <summary>
        /// Raises the CategoryAdded event.
        /// </summary>
        protected virtual void OnCategoryAdded(VirtualItemEventArgs e)
        {
            if (this.CategoryAdded != null)
            {
                this.CategoryAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the CategoryRemoved event.
        /// </summary>
        protected virtual void OnCategoryRemoved(VirtualItemEventArgs e)
        {
            if (this.CategoryRemoved != null)
            {
                this.CategoryRemoved(this, e);
            }
        }

        /// <summary>
        /// Raises the CurrentLocationChanged event.
        /// </summary>
        protected virtual void OnCurrentLocationChanged(EventArgs e)
        {
            if (this.CurrentLocationChanged != null)
            {
                this.CurrentLocationChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the DrawControlsChanged event.
        /// </summary>
        protected virtual void OnDrawControlsChanged(EventArgs e)
        {
            if (this.DrawControlsChanged != null)
            {
                this.DrawControlsChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the FavoriteAdded event.
        /// </summary>
        protected virtual void OnFavoriteAdded(VirtualItemEventArgs e)
        {
            if (this.FavoriteAdded != null)
            {
                this.FavoriteAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the FavoriteRemoved event.
        /// </summary>
        protected virtual void OnFavoriteRemoved(VirtualItemEventArgs e)
        {
            if (this.FavoriteRemoved != null)
            {
                this.FavoriteRemoved(this, e);
            }
        }

        /// <summary>
        /// Raises the GlowColorChanged event.
        /// </summary>
        protected virtual void OnGlowColorChanged(EventArgs e)
        {
            if (this.GlowColorChanged != null)
            {
                this.GlowColorChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the LocationAllAdded event.
        /// </summary>
        protected virtual void OnLocationAllAdded(VirtualItemEventArgs e)
        {
            if (this.LocationAllAdded != null)
            {
                this.LocationAllAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the LocationAllRemoved event.
        /// </summary>
        protected virtual void OnLocationAllRemoved(VirtualItemEventArgs e)
        {
            if (this.LocationAllRemoved != null)
            {
                this.LocationAllRemoved(this, e);
            }
        }

        /// <summary>
        /// Raises the LocationFilteredAdded event.
        /// </summary>
        protected virtual void OnLocationFilteredAdded(VirtualItemEventArgs e)
        {
            if (this.LocationFilteredAdded != null)
            {
                this.LocationFilteredAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the LocationFilteredRemoved event.
        /// </summary>
        protected virtual void OnLocationFilteredRemoved(VirtualItemEventArgs e)
        {
            if (this.LocationFilteredRemoved != null)
            {
                this.LocationFilteredRemoved(this, e);
            }
        }

        /// <summary>
        /// Raises the NetworkAdded event.
        /// </summary>
        protected virtual void OnNetworkAdded(VirtualItemEventArgs e)
        {
            if (this.NetworkAdded != null)
            {
                this.NetworkAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the NetworkRemoved event.
        /// </summary>
        protected virtual void OnNetworkRemoved(VirtualItemEventArgs e)
        {
            if (this.NetworkRemoved != null)
            {
                this.NetworkRemoved(this, e);
            }
        }

        /// <summary>
        /// Raises the RaiseEventsChanged event.
        /// </summary>
        protected virtual void OnRaiseEventsChanged(EventArgs e)
        {
            if (this.RaiseEventsChanged != null)
            {
                this.RaiseEventsChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the SelectedLocationChanged event.
        /// </summary>
        protected virtual void OnSelectedLocationChanged(EventArgs e)
        {
            if (this.SelectedLocationChanged != null)
            {
                this.SelectedLocationChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the ThreatAdded event.
        /// </summary>
        protected virtual void OnThreatAdded(VirtualItemEventArgs e)
        {
            if (this.ThreatAdded != null)
            {
                this.ThreatAdded(this, e);
            }
        }

        /// <summary>
        /// Raises the ThreatRemoved event.
        /// </summary>
        protected virtual void OnThreatRemoved(VirtualItemEventArgs e)
        {
            if (this.ThreatRemoved != null)
            {
                this.ThreatRemoved(this, e);
            }
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_Alerts_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnAlertAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_Alerts_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnAlertRemoved(e);
        }

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_Categories_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnCategoryAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_Categories_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnCategoryRemoved(e);
        }

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_Favorites_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnFavoriteAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_Favorites_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnFavoriteRemoved(e);
        }

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_LocationsAll_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnLocationAllAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_LocationsAll_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnLocationAllRemoved(e);
        }

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_LocationsFiltered_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnLocationFilteredAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_LocationsFiltered_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnLocationFilteredRemoved(e);
        }

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_Networks_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnNetworkAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_Networks_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnNetworkRemoved(e);
        }

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        private void p_Threats_ItemAdded(object sender, VirtualItemEventArgs e)
        {
            this.OnThreatAdded(e);
        }

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        private void p_Threats_ItemRemoved(object sender, VirtualItemEventArgs e)
        {
            this.OnThreatRemoved(e);
        }

        /// <summary>
        /// Raises the MouseClick event.
        /// </summary>
        private void p_ButtonConfirm_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // For a state-level entry the saved name becomes "State, CountryCode". For
                // example, State "Texas" with code "US" is stored as "Texas, US", the same form
                // Filter builds for state search results.
                if (this.p_SelectedLocation != null)
                {
                    // Create a VPN country reference.
                    Country vpnCountry = this.p_SelectedLocation.Country;

                    if (!string.IsNullOrEmpty(vpnCountry.State))
                    {
                        vpnCountry.Name = vpnCountry.State + ", " + vpnCountry.CountryCode;
                    }

                    // The chosen country is stored as JSON text in the user settings. With no
                    // selection the setting is set to null, which removes the remembered location.
                    Properties.Settings.Default.Country = JsonConvert.SerializeObject(vpnCountry);
                }
                else
                {
                    Properties.Settings.Default.Country = null;
                }

                // The settings are saved before CurrentLocation changes, so CurrentLocationChanged
                // listeners see the saved value. If saving throws, CurrentLocation stays as it was
                // and the error is only logged.
                Properties.Settings.Default.Save();
                // This goes through the property, so CurrentLocationChanged is raised only when
                // RaiseEvents is on.
                this.CurrentLocation = this.p_SelectedLocation;
            }
            catch (Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_ButtonConfirm_MouseClick");
            }
        }

        #endregion Private methods

        #endregion Methods

        #region Public functions

        /// <summary>
        /// Clears all data stored.
        /// </summary>
        public void Clear()
        {
            try
            {
                // Networks are not among the lists cleared here. They keep their entries across
                // Clear.
                this.p_Alerts.Clear();
                this.p_Categories.Clear();
                this.p_Favorites.Clear();
                this.p_LocationsAll.Clear();
                this.p_LocationsFiltered.Clear();
                this.p_Threats.Clear();

                this.p_ButtonConfirm.BackColor = Global.Lighten(Global.DefaultButtonColor, 50);
                this.p_ButtonConfirm.Enabled = false;
                this.p_ButtonConfirm.Visible = false;

                // The field is set directly, so no SelectedLocationChanged event is raised, and
                // neither the layout nor the Confirm button state from the setter runs.
                this.p_SelectedLocation = null;
            }
            catch (Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), ex, false, true, true, "Clear");
            }
        }

        /// <summary>
        /// Filters the list of locations by a search term.
        /// </summary>
        /// <param name="searchTerm">The search term.</param>
        public void Filter(string searchTerm)
        {
            try
            {
                // Define a variable representing a list of virtual locations.
                List<VirtualLocation> list = new List<VirtualLocation>();

                // The previous results are dropped first. An empty or whitespace-only term
                // therefore leaves no filtered entries, and the full location list is shown again.
                this.p_LocationsFiltered.Clear();

                if (!string.IsNullOrWhiteSpace(searchTerm))
                {
                    // Loop through each key/value pair in the dictionary.
                    foreach (VirtualLocation pair in this.p_LocationsAll)
                    {
                        // Every country row is collapsed while searching, whether or not it
                        // matches, so collapsed heights are used when the layout is recomputed.
                        pair.Expanded = false;
                        pair.UpdateBounds();

                        // Matching is a case-insensitive substring test on the country name. For
                        // example, "ger" matches "Germany".
                        if (pair.Country.Name.ToLower().Contains(searchTerm.ToLower()))
                        {
                            list.Add(pair);
                        }

                        // Loop through each parent control in the array.
                        foreach (VirtualLocation item2 in pair.States)
                        {
                            // State entries are searched by their state name. Entries named
                            // "Fastest" are left out of the results.
                            if (item2.Country.State.ToLower().Contains(searchTerm.ToLower()) && !item2.Country.State.Equals("Fastest"))
                            {
                                // A matching state gets a new standalone row named "State,
                                // CountryCode", with an id made of the code followed by the state.
                                // Its flag is looked up by country code in Global.VPNFlags.
                                VirtualLocation item3 = new VirtualLocation(new Country(item2.Country.CountryCode + item2.Country.State,
                                    item2.Country.State + ", " + item2.Country.CountryCode,
                                    item2.Country.CountryCode,
                                    item2.Country.State,
                                    Global.VPNFlags[item2.Country.CountryCode]));

                                // The new row gets its fonts at once because it is not part of
                                // LocationsAll, so a later UpdateFonts pass over that list would
                                // miss it.
                                item3.UpdateFonts();

                                list.Add(item3);
                            }
                        }
                    }

                    this.p_LocationsFiltered.AddRange(list);

                    // With no matches, the filtered list stays empty and Draw falls back to the
                    // full list. The owner is then set on all locations instead of on the results.
                    if (list.Count.Equals(0))
                    {
                        foreach (VirtualLocation item in this.p_LocationsAll)
                        {
                            item.Owner = this;
                        }
                    }
                    else
                    {
                        foreach (VirtualLocation item in list)
                        {
                            item.Owner = this;
                        }
                    }
                }
                else
                {
                    foreach (VirtualLocation item in this.p_LocationsAll)
                    {
                        item.Owner = this;
                    }
                }

                // The layout is recomputed after filtering because the search results and the full
                // list have different heights.
                this.UpdateBounds();

                this.Invalidate();
            }
            catch (Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), ex, false, true, true, "Filter");
            }
        }

        /// <summary>
        /// Updates the bounds of the item.
        /// </summary>
        public Point UpdateBounds()
        {
            // The returned point is not a location. X carries the scrollbar width that was
            // reserved (0 or the system value) and Y the new panel height.
            int scrollWidth = 0;
            int height = 0;

            try
            {
                if (this.p_Categories.Count > 0)
                {
                    foreach (VirtualCategory item in this.p_Categories)
                    {
                        height += item.GetBounds().Height;
                    }

                    // The list modes add 90 px below the summed item heights. For example, three
                    // categories of 120 px give a panel height of 360 + 90 = 450.
                    this.Height = height + 90;

                    // Parent.ClientSize is read in every mode, so a parent is required. Without
                    // one the access throws, the catch below swallows it, and the returned values
                    // are whatever had been computed so far.
                    if (this.Height > this.Parent.ClientSize.Height)
                    {
                        scrollWidth = SystemInformation.VerticalScrollBarWidth;
                    }
                }
                else if (this.p_Alerts.Count > 0)
                {
                    foreach (VirtualAlert item in this.p_Alerts)
                    {
                        height += item.GetBounds().Height;
                    }

                    this.Height = height + 90;

                    if (this.Height > this.Parent.ClientSize.Height)
                    {
                        scrollWidth = SystemInformation.VerticalScrollBarWidth;
                    }
                }
                else if (this.p_Threats.Count > 0)
                {
                    foreach (VirtualAlert item in this.p_Threats)
                    {
                        height += item.GetBounds().Height;
                    }

                    this.Height = height + 90;

                    if (this.Height > this.Parent.ClientSize.Height)
                    {
                        scrollWidth = SystemInformation.VerticalScrollBarWidth;
                    }
                }
                else if (this.p_LocationsAll.Count > 0)
                {
                    // Add the height of the search box.
                    height += 136;

                    // The location heights here mirror the layout in Draw: 136 for the search box,
                    // 30 per header, and then each row's own height. The two must change together.
                    if (this.p_LocationsFiltered.Count > 0)
                    {
                        // Add the height of the header.
                        height += 30;

                        for (int i = 0; i < this.p_LocationsFiltered.Count; i++)
                        {
                            // Create the location.
                            VirtualLocation sourceLocation = this.p_LocationsFiltered[i] as VirtualLocation;

                            // Summing stops at the first entry that is not a VirtualLocation.
                            // Later entries do not add to the height.
                            if (sourceLocation == null) { break; }

                            // Add the height of the item.
                            height += sourceLocation.Height;
                        }
                    }
                    else
                    {
                        // Add the height of the header.
                        height += 30;

                        // Add the height of the fastest location.
                        height += this.p_FastestLocation.Height;

                        if (this.p_Favorites.Count > 0)
                        {
                            // Add the height of the header.
                            height += 30;

                            for (int i = 0; i < this.p_Favorites.Count; i++)
                            {
                                // Create the location.
                                VirtualLocation sourceLocation = this.p_Favorites[i] as VirtualLocation;

                                if (sourceLocation == null) { break; }

                                // Add the height of the item.
                                height += sourceLocation.Height;
                            }
                        }

                        // Add the height of the header.
                        height += 30;

                        for (int i = 0; i < this.p_LocationsAll.Count; i++)
                        {
                            // Create the location.
                            VirtualLocation sourceLocation = this.p_LocationsAll[i] as VirtualLocation;

                            if (sourceLocation == null) { break; }

                            // Add the height of the item.
                            height += sourceLocation.Height;
                        }
                    }

                    // Apply the height of the control.
                    this.Height = height + 74;

                    // The location list is never shorter than the parent's client height minus 10
                    // px. This keeps the bottom-anchored Confirm button near the bottom of the
                    // window even for short lists.
                    if (this.Height < (this.Parent.ClientSize.Height - 10))
                    {
                        this.Height = (this.Parent.ClientSize.Height - 10);
                    }

                    // A vertical scrollbar is reserved only when the panel is taller than the
                    // parent's client area. Its width is taken off the panel and off the Confirm
                    // button.
                    if (this.Height > this.Parent.ClientSize.Height)
                    {
                        scrollWidth = SystemInformation.VerticalScrollBarWidth;
                    }

                    VirtualUserControl sourceUI = (this.Parent as VirtualUserControl);

                    if (sourceUI != null)
                    {
                        if (this.p_ButtonConfirm.Enabled)
                        {
                            // An enabled Confirm button is pinned 606 px below the top of the
                            // visible area. It follows the scroll position, so it stays in view
                            // while the list is scrolled.
                            this.p_ButtonConfirm.SetBounds(20, sourceUI.VerticalScroll.Value + 606, 558 - scrollWidth, 55);
                        }
                        else
                        {
                            // A disabled button sits at the bottom of the panel instead. It is 74
                            // px up when the parent shows a vertical scrollbar and 67 px up when
                            // it does not.
                            if (sourceUI.VerticalScroll.Visible)
                            {
                                this.p_ButtonConfirm.SetBounds(20, this.Height - 74, 558 - scrollWidth, 55);
                            }
                            else
                            {
                                this.p_ButtonConfirm.SetBounds(20, this.Height - 67, 558 - scrollWidth, 55);
                            }
                        }

                        this.p_ButtonConfirm.BringToFront();
                    }
                }
                else if (this.Controls.Count > 0)
                {
                    // Apply the height of the control.
                    this.Height = this.Parent.ClientSize.Height;

                    if (this.Height > this.Parent.ClientSize.Height)
                    {
                        scrollWidth = SystemInformation.VerticalScrollBarWidth;
                    }
                }
                
                // The panel width is 600 px minus any reserved scrollbar, for example 583 with a
                // 17 px scrollbar. The Confirm button width is 558 minus the same amount.
                this.Width = 600 - scrollWidth;
                
                // Every location row is repainted after the layout, including the fastest entry,
                // because a width change affects each row.
                this.p_FastestLocation.Invalidate();
                
                // Loop through each location in the array.
                foreach (VirtualLocation item in this.p_LocationsFiltered)
                {
                    item.Invalidate();
                }

                // Loop through each location in the array.
                foreach (VirtualLocation item in this.p_Favorites)
                {
                    item.Invalidate();
                }

                // Loop through each location in the array.
                foreach (VirtualLocation item in this.p_LocationsAll)
                {
                    item.Invalidate();
                }
            }
            catch { }
            
            return new Point(scrollWidth, this.Height);
        }

        /// <summary>
        /// Updates the fonts used for the parent controls.
        /// </summary>
        public void UpdateFonts()
        {
            try
            {
                // Create variables representing properties of the font.
                GraphicsUnit u = GraphicsUnit.Pixel;
                byte g = 0;

                // Loop through each control in the array.
                foreach (VirtualAlert item in this.p_Alerts)
                {
                    item.UpdateFonts();
                }

                // Loop through each control in the array.
                foreach (VirtualCategory item in this.p_Categories)
                {
                    item.UpdateFonts();
                }

                // The fastest entry is not in any of the lists looped over here, so its owner is
                // set here before its fonts are rebuilt.
                this.p_FastestLocation.Owner = this;
                this.p_FastestLocation.UpdateFonts();

                // Loop through each control in the array.
                foreach (VirtualLocation item in this.p_Favorites)
                {
                    item.UpdateFonts();
                }

                // Loop through each control in the array.
                foreach (VirtualLocation item in this.p_LocationsAll)
                {
                    item.UpdateFonts();
                }

                // Loop through each control in the array.
                foreach (VirtualLocation item in this.p_LocationsFiltered)
                {
                    item.UpdateFonts();
                }

                #region Fonts

                // The Confirm button font is 16 pixels, bold, in the Inter Bold family. Pixel
                // units keep its size independent of the display DPI setting.
                this.p_ButtonConfirm.Font = new Font(Global.InterBold, 16, FontStyle.Bold, u, g);

                #endregion Fonts
            }
            catch (Exception ex)
            {
                // Log event.
                Global.LogEvent(this.GetType(), ex, false, true, true, "UpdateFonts");
            }
        }

        #endregion Public functions
    }
}
