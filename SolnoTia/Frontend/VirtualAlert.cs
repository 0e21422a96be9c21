/*
 * Renders one alert card made of an icon, a title label, a description label and a response
 * button, all held as child virtual controls. A card is built either from an Alert XML fragment or
 * from explicit values. Severity picks the icon, FileOrURL picks the button caption, and ToXml
 * writes the elements the XML constructor reads. GetBounds places the card by walking the owner's
 * Alerts and Threats lists against the scroll value, and Draw, DrawShadow and HitTest all rely on
 * its result, where a Y of -100 means hidden. Mouse handlers raise AlertClicked or ButtonClicked
 * when a release lands near the press point.
 */
using System;
using System.IO;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml;

using RensaRix.Shared;
using SolnoTia.Backend;
namespace SolnoTia.Frontend
{
    /// <summary>
    /// Children are placed relative to the card's own top-left corner. Draw passes the card's
    /// bounds as their offset, so the fixed child bounds set in the constructors are card-local.
    /// </summary>
    public class VirtualAlert : VirtualItem
    {
        /// <summary>
        /// Path or URL tied to the alert. It is set only by the constructors and used there once,
        /// to choose the button caption.
        /// </summary>
        private string p_FileOrURL;
        /// <summary>
        /// Screen cursor position captured on a left press. A release whose Y is within 10 pixels
        /// of it counts as a click, and it is reset to (0,0) after each left release.
        /// </summary>
        private Point p_MouseDownPoint;
        /// <summary>
        /// Chooses the icon in the constructors and is written out as an integer by ToXml. The XML
        /// constructor starts it at Low.
        /// </summary>
        private AlertSeverity p_Severity;

        /// <summary>
        /// Child controls are added to VirtualControls in the order icon, title, description,
        /// button, which is the order Draw enumerates them in.
        /// </summary>
        private VirtualIcon p_Icon;
        private VirtualLabel p_LabelTitle;
        private VirtualLabel p_LabelDescription;
        private VirtualButton p_ButtonResponse;

        /// <summary>
        /// Raised when a left release on the card, the icon or either label lands within 10 pixels
        /// vertically of the press.
        /// </summary>
        public event EventHandler AlertClicked;
        /// <summary>
        /// Raised only from the response button's left release, through the same 10-pixel check.
        /// </summary>
        public event EventHandler ButtonClicked;

        #region Properties

        /// <summary>
        /// Exposes the live button. Colours or text a caller sets on it directly are overwritten by
        /// the Enabled setter on the next state change.
        /// </summary>
        public VirtualButton ButtonResponse
        {
            get { return p_ButtonResponse; }
        }

        /// <summary>
        /// Reads the label's current text rather than a stored copy, so it always matches whatever
        /// was last set on LabelDescription.
        /// </summary>
        public string Description
        {
            get { return p_LabelDescription.Text; }
        }

        /// <summary>
        /// Hides the base property with new. Code that holds the card through a base-class
        /// reference calls the base setter and skips the child and button restyling below.
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Acts only on a real change, so setting the same value twice neither restyles nor
                // invalidates.
                if(!base.Enabled.Equals(value))
                {
                    base.Enabled = value;

                    // The icon is not toggled; only the two labels and the button follow the
                    // card's state.
                    p_LabelTitle.Enabled = base.Enabled;
                    p_LabelDescription.Enabled = base.Enabled;
                    p_ButtonResponse.Enabled = base.Enabled;

                    // Re-enabling always sets the caption to Get help, whatever caption the
                    // constructor chose from FileOrURL. Disabling shows Resolved in the muted
                    // control colours.
                    if (base.Enabled)
                    {
                        p_ButtonResponse.BackColor = Color.FromArgb(105, 138, 255);
                        p_ButtonResponse.ForeColor = Color.White;
                        p_ButtonResponse.Text = "Get help";
                    }
                    else
                    {
                        p_ButtonResponse.BackColor = Global.ControlColorLight;
                        p_ButtonResponse.ForeColor = Global.LabelColor;
                        p_ButtonResponse.Text = "Resolved";
                    }

                    // Routes to the owner panel's repaint, since the card has no surface of its
                    // own.
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Set only by the constructors; no member here changes it afterwards.
        /// </summary>
        public string FileOrURL
        {
            get { return p_FileOrURL; }
        }

        public VirtualLabel LabelTitle
        {
            get { return p_LabelTitle; }
        }

        public VirtualLabel LabelDescription
        {
            get { return p_LabelDescription; }
        }

        public AlertSeverity Severity
        {
            get { return p_Severity; }
        }

        public string Title
        {
            get { return p_LabelTitle.Text; }
        }

        #endregion

        /// <summary>
        /// Builds the card from an XML fragment whose root is Alert, with optional Title,
        /// Description, FileOrURL and Severity children. Children are created and wired before
        /// parsing, so a parse failure still leaves every child in place with default values, and
        /// the exception is logged rather than thrown.
        /// </summary>
        public VirtualAlert(string xml)
        {
            //Set base defaults...
            this.Height = 68;

            // Empty rather than null, so the StartsWith check further down cannot fail when the
            // FileOrURL element is absent.
            p_FileOrURL = string.Empty;
            p_MouseDownPoint = new Point();
            p_Severity = AlertSeverity.Low;

            //Component declarations...
            p_Icon = new VirtualIcon(IconTypes.Information);
            // Child mouse events are forwarded into the card's own press and hover state, so
            // pressing or hovering any child shades the whole card.
            p_Icon.MouseDown += p_Icon_MouseDown;
            p_Icon.MouseEnter += p_Icon_MouseEnter;
            p_Icon.MouseUp += p_Icon_MouseUp;

            // Fixed starting bounds. Draw later widens the labels to owner width minus 210 and
            // moves the button to owner width minus 130.
            p_Icon.SetBounds(33, 11, 36, 36);
            this.VirtualControls.Add(p_Icon);

            p_LabelTitle = new VirtualLabel();
            p_LabelTitle.ForeColor = Color.Black;
            p_LabelTitle.MouseDown += p_LabelTitle_MouseDown;
            p_LabelTitle.MouseEnter += p_LabelTitle_MouseEnter;
            p_LabelTitle.MouseUp += p_LabelTitle_MouseUp;
            p_LabelTitle.SetBounds(80, 8, 408, 20);
            this.VirtualControls.Add(p_LabelTitle);

            p_LabelDescription = new VirtualLabel();
            p_LabelDescription.ForeColor = Global.LabelColor;
            p_LabelDescription.MouseDown += p_LabelDescription_MouseDown;
            p_LabelDescription.MouseEnter += p_LabelDescription_MouseEnter;
            p_LabelDescription.MouseUp += p_LabelDescription_MouseUp;
            p_LabelDescription.SetBounds(80, 28, 408, 20);
            this.VirtualControls.Add(p_LabelDescription);

            p_ButtonResponse = new VirtualButton();
            p_ButtonResponse.BackColor = Color.FromArgb(105, 138, 255);
            p_ButtonResponse.DrawBackground = true;
            p_ButtonResponse.ForeColor = Color.White;
            p_ButtonResponse.MouseDown += p_ButtonResponse_MouseDown;
            p_ButtonResponse.MouseEnter += p_ButtonResponse_MouseEnter;
            p_ButtonResponse.MouseUp += p_ButtonResponse_MouseUp;

            p_ButtonResponse.SetBounds(490, 11, 100, 36);
            this.VirtualControls.Add(p_ButtonResponse);

            //Process passed in XML...
            try
            {
                string theXml = xml;
                // Adds a UTF-8 declaration when one is missing, which is the shape ToXml produces.
                // Text with whitespace before its own declaration gets a second declaration and
                // fails to load. A null xml throws here and is logged by the catch below.
                if (!theXml.StartsWith("<?xml"))
                {
                    theXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + xml;
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(theXml);
                // Only a root element named Alert is read. Any other root leaves every field at
                // its default and the button caption unset.
                XmlNode parentNode = doc.SelectSingleNode("Alert");
                if (parentNode != null)
                {
                    // Each child element is optional; a missing one leaves that field at its
                    // default.
                    XmlNode node = parentNode.SelectSingleNode("Title");
                    if (node != null)
                    {
                        p_LabelTitle.Text = node.InnerText;
                    }

                    node = parentNode.SelectSingleNode("Description");
                    if (node != null)
                    {
                        p_LabelDescription.Text = node.InnerText;
                    }

                    node = parentNode.SelectSingleNode("FileOrURL");
                    if (node != null)
                    {
                        p_FileOrURL = node.InnerText;
                    }

                    node = parentNode.SelectSingleNode("Severity");
                    if (node != null)
                    {
                        // Severity is stored as its integer value. Non-numeric text throws
                        // FormatException after title, description and FileOrURL are already
                        // applied, so the icon stays Information and no caption is set. An integer
                        // outside the enum matches no case below and also leaves the icon as
                        // Information.
                        p_Severity = (AlertSeverity)Convert.ToInt32(node.InnerText);
                    }

                    //All or nothing, so this is safe...
                    switch (p_Severity)
                    {
                        // Low and Warning share the exclamation icon. Each case replaces the
                        // Information icon the card was created with.
                        case AlertSeverity.Low:
                            {
                                p_Icon.IconType = IconTypes.Exclamation;
                            }
                            break;
                        case AlertSeverity.High:
                            {
                                p_Icon.IconType = IconTypes.Error;
                            }
                            break;
                        case AlertSeverity.Application:
                            {
                                p_Icon.IconType = IconTypes.AppLogo;
                            }
                            break;
                        case AlertSeverity.Information:
                            {
                                p_Icon.IconType = IconTypes.Information;
                            }
                            break;
                        case AlertSeverity.Warning:
                            {
                                p_Icon.IconType = IconTypes.Exclamation;
                            }
                            break;
                        case AlertSeverity.Antivirus:
                            {
                                p_Icon.IconType = IconTypes.Antivirus;
                            }
                            break;
                    }

                    // Caption rule: an existing local file gives Get help, a value beginning with
                    // http (which includes https) gives Learn more, and anything else, including
                    // empty, gives Dismiss. The prefix test is case-sensitive, so HTTP falls
                    // through to Dismiss.
                    if (File.Exists(p_FileOrURL))
                    {
                        p_ButtonResponse.Text = "Get help";
                    }
                    else if (p_FileOrURL.StartsWith("http"))
                    {
                        p_ButtonResponse.Text = "Learn more";
                    }
                    else
                    {
                        p_ButtonResponse.Text = "Dismiss";
                    }
                }
            }
            catch(Exception exc)
            {
                // Logs under the constructor's name; the card keeps whatever was applied before
                // the failure.
                Global.LogEvent(this.GetType(), exc, false, true, true, ".ctor");
            }
        }

        /// <summary>
        /// Builds the card from explicit values. Unlike the XML constructor, it sets the icon
        /// before wiring and hooks no MouseEnter handlers, so hovering a child does not set
        /// IsMouseOver on cards built this way.
        /// </summary>
        public VirtualAlert(string title, string description, string fileOrURL, AlertSeverity severity)
        {
            // The whole body runs inside a catch that discards exceptions with nothing logged. A
            // null fileOrURL, for example, makes StartsWith throw after all children exist, which
            // leaves the button caption unset.
            try
            {
                //Set base defaults...
                this.Height = 68;

                // Stored as given, without the empty-string default that the XML constructor
                // applies.
                p_FileOrURL = fileOrURL;
                p_Severity = severity;

                //Component declarations...
                p_Icon = new VirtualIcon(IconTypes.Information);

                //All or nothing, so this is safe...
                switch(p_Severity)
                {
                    // Same severity-to-icon mapping as the XML constructor; the two switches have
                    // to be kept matching.
                    case AlertSeverity.Low:
                        {
                            p_Icon.IconType = IconTypes.Exclamation;
                        }
                        break;
                    case AlertSeverity.High:
                        {
                            p_Icon.IconType = IconTypes.Error;
                        }
                        break;
                    case AlertSeverity.Application:
                        {
                            p_Icon.IconType = IconTypes.AppLogo;
                        }
                        break;
                    case AlertSeverity.Information:
                        {
                            p_Icon.IconType = IconTypes.Information;
                        }
                        break;
                    case AlertSeverity.Warning:
                        {
                            p_Icon.IconType = IconTypes.Exclamation;
                        }
                        break;
                    case AlertSeverity.Antivirus:
                        {
                            p_Icon.IconType = IconTypes.Antivirus;
                        }
                        break;
                }

                p_Icon.MouseDown += p_Icon_MouseDown;
                p_Icon.MouseUp += p_Icon_MouseUp;

                p_Icon.SetBounds(33, 11, 36, 36);
                this.VirtualControls.Add(p_Icon);

                p_LabelTitle = new VirtualLabel();
                p_LabelTitle.ForeColor = Color.Black;
                p_LabelTitle.MouseDown += p_LabelTitle_MouseDown;
                p_LabelTitle.MouseUp += p_LabelTitle_MouseUp;
                p_LabelTitle.SetBounds(80, 8, 408, 20);
                p_LabelTitle.Text = title;
                this.VirtualControls.Add(p_LabelTitle);

                p_LabelDescription = new VirtualLabel();
                p_LabelDescription.ForeColor = Global.LabelColor;
                p_LabelDescription.MouseDown += p_LabelDescription_MouseDown;
                p_LabelDescription.MouseUp += p_LabelDescription_MouseUp;
                p_LabelDescription.SetBounds(80, 28, 408, 20);
                p_LabelDescription.Text = description;
                this.VirtualControls.Add(p_LabelDescription);

                p_ButtonResponse = new VirtualButton();
                p_ButtonResponse.BackColor = Color.FromArgb(105, 138, 255);
                p_ButtonResponse.DrawBackground = true;
                p_ButtonResponse.ForeColor = Color.White;
                p_ButtonResponse.MouseDown += p_ButtonResponse_MouseDown;
                p_ButtonResponse.MouseUp += p_ButtonResponse_MouseUp;

                p_ButtonResponse.SetBounds(490, 11, 100, 36);
                this.VirtualControls.Add(p_ButtonResponse);

                // Same caption rule as the XML constructor: existing file first, then the http
                // prefix, then Dismiss.
                if (File.Exists(p_FileOrURL))
                {
                    p_ButtonResponse.Text = "Get help";
                }
                else if (p_FileOrURL.StartsWith("http"))
                {
                    p_ButtonResponse.Text = "Learn more";
                }
                else
                {
                    p_ButtonResponse.Text = "Dismiss";
                }
            }
            catch { }
        }

        #region Functions

        /// <summary>
        /// Paints only when the owner is a VirtualCategoryPanel whose Parent is a UI, and GetBounds
        /// gives a non-negative Y. Cards hidden at Y -100 draw nothing.
        /// </summary>
        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                //By default...
                if (Owner == null)
                {
                    return;
                }

                VirtualCategoryPanel owner = (Owner as VirtualCategoryPanel);
                if (owner != null)
                {
                    if (owner.Parent is UI)
                    {
                        Rectangle bounds = this.GetBounds();
                        float radius = 28;

                        if (bounds.Y >= 0)
                        {
                            Rectangle owned = p_LabelTitle.Bounds;
                            // Keeps the labels 210 pixels narrower than the owner and the button
                            // 130 pixels from its right edge, resetting bounds only when they
                            // differ. With an owner 700 wide, the labels become 490 wide and the
                            // button spans X 570 to 670.
                            if (owned.Width != owner.Width - 210)
                            {
                                p_LabelTitle.SetBounds(80, 8, owner.Width - 210, 20);
                            }

                            owned = p_LabelDescription.Bounds;
                            if (owned.Width != owner.Width - 210)
                            {
                                p_LabelDescription.SetBounds(80, 28, owner.Width - 210, 20);
                            }

                            owned = p_ButtonResponse.Bounds;
                            if(owned.X != owner.Width - 130)
                            {
                                p_ButtonResponse.SetBounds(owner.Width - 130, 11, 100, 36);
                            }

                            // Background colour precedence is pressed, then hover, then disabled,
                            // then white. Only the white and disabled fills use the owner's Alpha,
                            // scaled through Universal.Percent; the pressed and hover fills are
                            // darkened ControlColorLight with no owner-alpha term.
                            Color theColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(owner.Alpha, 1, 255)), Color.White);
                            if (!this.Enabled)
                            {
                                theColor = Color.FromArgb(Convert.ToInt32(Universal.Percent(owner.Alpha, 1, 255)), Global.ControlColor);
                            }
                            if (IsMouseDown)
                            {
                                theColor = Global.Darken(Global.ControlColorLight, 15);
                            }
                            else if (IsMouseOver)
                            {
                                theColor = Global.Darken(Global.ControlColorLight, 5);
                            }

                            using (SolidBrush brush = new SolidBrush(theColor))
                            {
                                // The fill is inset 22 pixels from each side of the owner and
                                // drawn 10 pixels shorter than the card, so a 68-high card paints
                                // 58 pixels and leaves a 10-pixel gap before the next card.
                                Global.FillRoundedRectangle(g, new RectangleF(offset.X + bounds.X + 22, offset.Y + bounds.Y, owner.Width - 44, bounds.Height - 10), brush, radius);
                            }

                            // Children are offset by the card's bounds, which is what makes their
                            // own bounds card-local.
                            foreach (VirtualControl control in VirtualControls)
                            {
                                control.Draw(g, new Point(offset.X + bounds.X, offset.Y + bounds.Y));
                            }
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "Draw");
            }
        }

        /// <summary>
        /// Computes the card's position in panel content space. Each list starts at Y 80 and
        /// advances by each card's Height. A card is hidden at Y -100 when its running Y is below
        /// scroll minus 40 or above scroll plus 658. With scroll 0 and 68-high cards, indices 0 to
        /// 8 sit at 80 to 624, and index 9 (at 692) and every later card are hidden. With scroll
        /// 200, indices 0 and 1 (at 80 and 148) fall under 160 and are hidden.
        /// </summary>
        public override Rectangle GetBounds()
        {
            int x = 0;
            int y = 80;
            int width = 0;
            int height = this.Height;

            // Holds the real Y of a card just hidden at the top, so the next card continues from
            // it rather than from -100. Zero means the previous card was not hidden, since running
            // positions start at 80 and only grow.
            int yLastOut = 0;
            bool bOut = false;

            try
            {
                if (Owner != null)
                {
                    VirtualCategoryPanel owner = (Owner as VirtualCategoryPanel);
                    if (owner != null)
                    {
                        UI parent = owner.Parent as UI;
                        if (parent != null)
                        {
                            // The card finds itself by identity. A card found in Alerts returns
                            // before the Threats walk begins.
                            for(int i = 0; i < owner.Alerts.Count; i++)
                            {
                                VirtualAlert alert = owner.Alerts[i] as VirtualAlert;
                                if (alert == null)
                                {
                                    // An entry that is not a VirtualAlert ends the walk of this
                                    // list, so cards after it get no position from this list.
                                    break;
                                }

                                //Check if this alert should get hidden at the top...
                                if (y < parent.VerticalScroll.Value - 40)
                                {
                                    //Out of bounds, so record real Y...
                                    yLastOut = y;

                                    //Hide this alert...
                                    y = -100;
                                }

                                //Check if this alert should get hidden at the bottom...
                                if (y > parent.VerticalScroll.Value + 658)
                                {
                                    //Out of bounds, so record real Y...
                                    yLastOut = y;

                                    //Hide this alert...
                                    y = -100;

                                    bOut = true;
                                }

                                //Out of bounds at the bottom, nothing else to do...
                                if (bOut)
                                {
                                    // The first card past the bottom and every card after it in
                                    // this list get y = -100 with width 0, so HitTest can never
                                    // match them. Other cards keep walking to reach the Threats list.
                                    if (alert.Equals(this))
                                    {
                                        return new Rectangle(x, y, width, height);
                                    }

                                    continue;
                                }

                                //See if we have found ourselves in the list...
                                if (alert.Equals(this))
                                {
                                    // Visible cards take the owner's full width. Hidden ones keep
                                    // width 0, so the Contains test in HitTest never matches them.
                                    width = owner.Width;
                                    return new Rectangle(x, y, width, height);
                                }

                                //Increment for the current alert, but check if it was hidden first...
                                if (yLastOut != 0)
                                {
                                    // For example, after a top-hidden card at real Y 148 with
                                    // Height 68, the next card is placed at 216.
                                    y = yLastOut + alert.Height;
                                }
                                else
                                {
                                    y += alert.Height;
                                }

                                //Reset this value only after we are done using it for an alert...
                                yLastOut = 0;
                            }

                            //Reset these variables for the next group of alerts...
                            x = 0;
                            // The Threats list is laid out from Y 80 again, independent of how
                            // many Alerts came before it.
                            y = 80;
                            width = 0;
                            height = this.Height;

                            // bOut is reset here so that a full Alerts list does not hide the
                            // Threats list.
                            yLastOut = 0;
                            bOut = false;

                            for (int i = 0; i < owner.Threats.Count; i++)
                            {
                                VirtualAlert alert = owner.Threats[i] as VirtualAlert;
                                if (alert == null)
                                {
                                    break;
                                }

                                //Check if this alert should get hidden at the top...
                                if (y < parent.VerticalScroll.Value - 40)
                                {
                                    //Out of bounds, so record real Y...
                                    yLastOut = y;

                                    //Hide this alert...
                                    y = -100;
                                }

                                //Check if this alert should get hidden at the bottom...
                                if (y > parent.VerticalScroll.Value + 658)
                                {
                                    //Out of bounds, so record real Y...
                                    yLastOut = y;

                                    //Hide this alert...
                                    y = -100;

                                    bOut = true;
                                }

                                //Out of bounds at the bottom, nothing else to do...
                                if (bOut)
                                {
                                    // Unlike the Alerts walk, the first Threats card past the
                                    // bottom returns the hidden rectangle at once for whichever
                                    // card is asking. Every Threats card from the cut onward
                                    // therefore gets Y -100 and width 0.
                                    return new Rectangle(x, y, width, height);
                                }

                                //See if we have found ourselves in the list...
                                if (alert.Equals(this))
                                {
                                    width = owner.Width;
                                    return new Rectangle(x, y, width, height);
                                }

                                //Increment for the current alert, but check if it was hidden first...
                                if (yLastOut != 0)
                                {
                                    y = yLastOut + alert.Height;
                                }
                                else
                                {
                                    y += alert.Height;
                                }

                                //Reset this value only after we are done using it for an alert...
                                yLastOut = 0;
                            }
                        }

                        // Reached when the card is in neither list, or when the owner has no UI
                        // parent. The result then uses the running Y left by the walks, or 80,
                        // together with the owner's width.
                        width = owner.Width;
                    }
                }
            }
            catch (Exception exc)
            {
                // On failure the partly computed values are returned, not an empty rectangle.
                Global.LogEvent(this.GetType(), exc, false, true, true, "GetBounds");
            }

            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// A disabled owner panel or a disabled card never hits. Otherwise the event point is
        /// compared against GetBounds in the same content space, with no scroll or offset applied
        /// here.
        /// </summary>
        public override bool HitTest(MouseEventArgs e)
        {
            //Can't override owner...
            if (Owner != null)
            {
                VirtualPanel owner = Owner as VirtualPanel;
                if (owner != null)
                {
                    if (!owner.Enabled)
                    {
                        return false;
                    }
                }
            }

            if (!this.Enabled)
            {
                return false;
            }

            return GetBounds().Contains(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Redraws through the owner and, on Linux, also calls Update so the owner paints at once.
        /// With no panel owner, nothing is redrawn.
        /// </summary>
        public override void Invalidate()
        {
            if (Owner != null)
            {
                VirtualCategoryPanel owner = Owner as VirtualCategoryPanel;
                if (owner != null)
                {
                    owner.Invalidate();

                    if (Platform.IsLinux)
                        owner.Update();

                    return;
                }

                VirtualPanel parent = Owner as VirtualPanel;
                if (parent != null)
                {
                    parent.Invalidate();

                    if (Platform.IsLinux)
                        parent.Update();

                    return;
                }
            }
        }

        /// <summary>
        /// Uses screen coordinates from Cursor.Position, so press and release are compared in one
        /// space whichever control received each event.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                if(e.Button.Equals(MouseButtons.Left))
                {
                    p_MouseDownPoint = Cursor.Position;
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "OnMouseDown");
            }

            //Trigger events...
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                //Check if we clicked on the control...
                if (e.Button.Equals(MouseButtons.Left))
                {
                    // Only vertical travel is checked. Pressing at screen Y 300 and releasing at
                    // 308 raises AlertClicked, releasing at 315 does not, and any horizontal
                    // travel is allowed.
                    if (Cursor.Position.Y >= p_MouseDownPoint.Y - 10)
                    {
                        if (Cursor.Position.Y <= p_MouseDownPoint.Y + 10)
                        {
                            OnAlertClicked(EventArgs.Empty);
                        }
                    }

                    // Cleared after every left release, whether or not it counted as a click.
                    p_MouseDownPoint = new Point();
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "OnMouseUp");
            }

            //Trigger events...
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Creates new fonts sized in pixels, with GDI character set 0: title and icon 15 bold,
        /// description 14 regular, button 14 bold.
        /// </summary>
        public override void UpdateFonts()
        {
            try
            {
                GraphicsUnit gu = GraphicsUnit.Pixel;
                byte gcs = (byte)0;

                p_Icon.Font = new Font(Global.InterBold, 15, FontStyle.Bold, gu, gcs);

                p_LabelTitle.Font = new Font(Global.InterBold, 15, FontStyle.Bold, gu, gcs);
                p_LabelDescription.Font = new Font(Global.InterBold, 14, FontStyle.Regular, gu, gcs);

                p_ButtonResponse.Font = new Font(Global.InterBold, 14, FontStyle.Bold, gu, gcs);
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "UpdateFonts");
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// The press point is recorded only for the left button, but the card is marked pressed for
        /// any button, so Draw shades the whole card.
        /// </summary>
        void p_Icon_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    p_MouseDownPoint = Cursor.Position;
                }

                IsMouseDown = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_Icon_MouseDown");
            }
        }

        /// <summary>
        /// Sets the card's hover flag from a child, so Draw uses the lighter darken while the
        /// pointer is over that child.
        /// </summary>
        void p_Icon_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                IsMouseOver = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_Icon_MouseEnter");
            }
        }

        /// <summary>
        /// Same 10-pixel vertical test as OnMouseUp. The pressed flag is cleared only inside the
        /// left-button branch.
        /// </summary>
        void p_Icon_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                //Check if we single clicked on the control...
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if (Cursor.Position.Y >= p_MouseDownPoint.Y - 10)
                    {
                        if (Cursor.Position.Y <= p_MouseDownPoint.Y + 10)
                        {
                            OnAlertClicked(EventArgs.Empty);
                        }
                    }

                    p_MouseDownPoint = new Point();

                    IsMouseDown = false;
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_Icon_MouseUp");
            }
        }

        void p_LabelTitle_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    p_MouseDownPoint = Cursor.Position;
                }

                IsMouseDown = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_LabelTitle_MouseDown");
            }
        }

        void p_LabelTitle_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                IsMouseOver = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_LabelTitle_MouseEnter");
            }
        }

        void p_LabelTitle_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                //Check if we single clicked on the control...
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if (Cursor.Position.Y >= p_MouseDownPoint.Y - 10)
                    {
                        if (Cursor.Position.Y <= p_MouseDownPoint.Y + 10)
                        {
                            OnAlertClicked(EventArgs.Empty);
                        }
                    }

                    p_MouseDownPoint = new Point();

                    IsMouseDown = false;
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_LabelTitle_MouseUp");
            }
        }

        void p_LabelDescription_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    p_MouseDownPoint = Cursor.Position;
                }

                IsMouseDown = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_LabelDescription_MouseDown");
            }
        }

        void p_LabelDescription_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                IsMouseOver = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_LabelDescription_MouseEnter");
            }
        }

        void p_LabelDescription_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                //Check if we single clicked on the control...
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if (Cursor.Position.Y >= p_MouseDownPoint.Y - 10)
                    {
                        if (Cursor.Position.Y <= p_MouseDownPoint.Y + 10)
                        {
                            OnAlertClicked(EventArgs.Empty);
                        }
                    }

                    p_MouseDownPoint = new Point();

                    IsMouseDown = false;
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_LabelDescription_MouseUp");
            }
        }

        void p_ButtonResponse_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    p_MouseDownPoint = Cursor.Position;
                }

                IsMouseDown = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_ButtonResponse_MouseDown");
            }
        }

        void p_ButtonResponse_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                IsMouseOver = true;
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_ButtonResponse_MouseEnter");
            }
        }

        /// <summary>
        /// Same test as the other child handlers, but it raises ButtonClicked, so a click on the
        /// button is reported separately from a click on the card body.
        /// </summary>
        void p_ButtonResponse_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                //Check if we single clicked on the control...
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if (Cursor.Position.Y >= p_MouseDownPoint.Y - 10)
                    {
                        if (Cursor.Position.Y <= p_MouseDownPoint.Y + 10)
                        {
                            OnButtonClicked(EventArgs.Empty);
                        }
                    }

                    p_MouseDownPoint = new Point();

                    IsMouseDown = false;
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "p_ButtonResponse_MouseUp");
            }
        }
        #endregion

        /// <summary>
        /// Draws a shadow only when the owner's Parent is a VirtualUserControl (where Draw checks
        /// for UI), the card is not hidden, and the owner's Alpha is exactly 1. The rectangle
        /// spreads 60 pixels left and right and 20 up and down, so bounds (0, 80, 700, 68) become
        /// (-60, 60, 820, 108) before the offset, drawn in black at alpha 10 with size 20.
        /// </summary>
        public void DrawShadow(Graphics g, Point offset)
        {
            try
            {
                //By default...
                if (Owner == null)
                {
                    return;
                }

                VirtualCategoryPanel owner = (Owner as VirtualCategoryPanel);
                if (owner != null)
                {
                    if (owner.Parent is VirtualUserControl)
                    {
                        Rectangle bounds = this.GetBounds();
                        if (bounds.Y >= 0)
                        {
                            if (owner.Alpha.Equals(1f))
                            {
                                Global.DrawShadow(g, new RectangleF(offset.X + bounds.X - 60,
                                    offset.Y + bounds.Y - 20, bounds.Width + 120, bounds.Height + 40), Color.FromArgb(10, Color.Black), 20);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "DrawShadow");
            }
        }

        /// <summary>
        /// Writes the element layout the XML constructor reads, without a declaration, which that
        /// constructor adds back. SecurityElement.Escape turns angle brackets, ampersands, quotes
        /// and apostrophes into entities so the text survives LoadXml. Severity is written as an
        /// integer so Convert.ToInt32 reads it back, and title and description come from the
        /// labels' current text.
        /// </summary>
        public string ToXml()
        {
            string xml = "<Alert>" + Environment.NewLine;
            xml += "  <Title>" + SecurityElement.Escape(p_LabelTitle.Text) + "</Title>" + Environment.NewLine;
            xml += "  <Description>" + SecurityElement.Escape(p_LabelDescription.Text) + "</Description>" + Environment.NewLine;
            xml += "  <FileOrURL>" + SecurityElement.Escape(p_FileOrURL) + "</FileOrURL>" + Environment.NewLine;
            xml += string.Format("  <Severity>{0}</Severity>{1}", (int)p_Severity, Environment.NewLine);
            xml += "</Alert>" + Environment.NewLine;

            return xml;
        }

        #region Bubble Up Proc Functions (Override)

        /// <summary>
        /// Drops key input when the owning panel is disabled, hidden or at Alpha 0, returning false
        /// as unhandled; otherwise it defers to the base. An exception is discarded and also yields
        /// false. Every Proc override below uses this same gate.
        /// </summary>
        internal override bool KeyDownProc(KeyEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.KeyDownProc(e);
            }
            catch { }

            return b;
        }

        internal override bool KeyPressProc(KeyPressEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.KeyPressProc(e);
            }
            catch { }

            return b;
        }

        internal override bool KeyUpProc(KeyEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.KeyUpProc(e);
            }
            catch { }

            return b;
        }

        internal override bool MouseClickProc(MouseEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.MouseClickProc(e);
            }
            catch { }

            return b;
        }

        internal override bool MouseDownProc(MouseEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.MouseDownProc(e);
            }
            catch { }

            return b;
        }

        /// <summary>
        /// The leave event is gated too, so the base leave handling does not run while the owner is
        /// disabled, hidden or fully transparent.
        /// </summary>
        internal override bool MouseLeaveProc(MouseEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.MouseLeaveProc(e);
            }
            catch { }

            return b;
        }

        internal override bool MouseMoveProc(MouseEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.MouseMoveProc(e);
            }
            catch { }

            return b;
        }

        internal override bool MouseUpProc(MouseEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.MouseUpProc(e);
            }
            catch { }

            return b;
        }

        internal override bool MouseWheelProc(MouseEventArgs e)
        {
            bool b = false;

            try
            {
                if (Owner != null)
                {
                    VirtualPanel panel = (Owner as VirtualPanel);
                    if (panel != null)
                    {
                        if (!panel.Enabled || !panel.Visible || panel.Alpha.Equals(0))
                            return false;
                    }
                }

                b = base.MouseWheelProc(e);
            }
            catch { }

            return b;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises AlertClicked with the card as sender. Because it is protected virtual, a subclass
        /// can act before the subscribers or instead of them.
        /// </summary>
        protected virtual void OnAlertClicked(EventArgs e)
        {
            if (AlertClicked != null)
            {
                AlertClicked(this, e);
            }
        }

        /// <summary>
        /// Raises ButtonClicked with the card as sender. It is reached only from the response
        /// button's mouse-up handler.
        /// </summary>
        protected virtual void OnButtonClicked(EventArgs e)
        {
            if(ButtonClicked != null)
            {
                ButtonClicked(this, e);
            }
        }

        #endregion
    }
}
