#pragma warning disable CS0168, CA1416

using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RensaRix.Backend;
using RensaRix.Properties;
using RensaRix.Shared;

namespace RensaRix.Frontend
{
    public class FormMain : Form
    {
        #region Constants

        /// <summary>
        /// Standard Win32 message and system-command identifiers that WndProc intercepts; WM_USER
        /// serves as a single carrier message whose wParam holds one of the MSG_ command codes
        /// below.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private const int WM_NCPAINT = 0x0085;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_NCMOUSELEAVE = 0x02A2;
        private const int WM_USER = 0x0400;
        private const int SC_CLOSE = 0xF060;

        /// <summary>
        /// Command codes sent in wParam of WM_USER. WndProc handles 100, 101, 102, 103, 201, 300
        /// and 301. The form sends 100, 103, 104, 1000 and 1001 to the hosted control, and 201 to
        /// another running instance.
        /// </summary>
        private const int MSG_CLOSE_WINDOW = 100;
        private const int MSG_HIDE_WINDOW = 101;
        private const int MSG_SHOW_WINDOW = 102;
        private const int MSG_FRAME_DATA = 103;
        private const int MSG_MENU = 104;
        private const int MSG_SET_WINDOW_FRONT = 201;
        private const int MSG_UPDATE_NOW = 300;
        private const int MSG_REINITIALIZE_UI = 301;
        private const int MSG_TOOLTIP = 1000;
        private const int MSG_RELOAD_UI = 1001;

        /// <summary>
        /// Opened from both the standard help-button handler and the custom-drawn help button in
        /// WndProc.
        /// </summary>
        private const string SupportUrl = "https://helpdesk.example/support/home";

        #endregion

        #region Fields

        /// <summary>
        /// Fade progress for the snapshot overlay. It starts at 0, grows by 0.1 per p_TimerAlpha
        /// tick until it reaches at least 1, and OnPaint draws the gray overlay only while it is
        /// above 0.
        /// </summary>
        private float p_Alpha;
        /// <summary>
        /// Client-sized snapshot. UnloadUI draws the hosted control into it before removing it, and
        /// OnPaint shows it when the form has no child controls, so the window keeps its last look
        /// instead of going blank.
        /// </summary>
        private Bitmap p_Bitmap;
        /// <summary>
        /// Which custom caption button is hovered or pressed. The mouse-message branches of WndProc
        /// and ShowWindow write it, and the WM_NCPAINT branch reads it to choose highlights and
        /// glyphs.
        /// </summary>
        private Win32.ButtonValues p_ButtonValue;
        /// <summary>
        /// The control created by LoadUI. It is null before loading and after UnloadUI, and every
        /// message sent to it is guarded by a null check, except the menu message sent on a
        /// menu-button press.
        /// </summary>
        private UserControl p_Control;
        /// <summary>
        /// Caption colors, replaced by MSG_FRAME_DATA. A p_BackgroundColor1 of exactly (155, 155,
        /// 155) makes WndProc treat the caption buttons as inactive, so clicks on them beep instead
        /// of acting.
        /// </summary>
        private Color p_BackgroundColor1;
        private Color p_BackgroundColor2;
        private Color p_FrameColor;
        private Color p_TextColor;
        /// <summary>
        /// Set from the constructor; when true, OnShown hides the window to the tray right after it
        /// first appears.
        /// </summary>
        private bool p_HideWindow;
        /// <summary>
        /// Handle of an already running instance, or zero when none was found. OnShown uses it to
        /// choose between loading the UI and handing off to that instance.
        /// </summary>
        private IntPtr p_HWnd;
        private bool p_Loaded;
        /// <summary>
        /// Last on-screen position. It is recorded only while the form is in the taskbar, so
        /// ShowWindow can restore it after HideWindow has parked the form off-screen.
        /// </summary>
        private Point p_SavedLocation;
        /// <summary>
        /// Reference time for daily log rotation; it is reset each time p_TimerLog_Tick calls
        /// UpdateLogFile.
        /// </summary>
        private DateTime p_StartTime;
        private Timer p_TimerAlpha;
        private Timer p_TimerLog;
        /// <summary>
        /// Passed to the hosted control inside its Text string and exposed through UpdateLevel.
        /// </summary>
        private int p_UpdateLevel;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the startup parameters, builds the timers and chooses the initial position. A
        /// second instance, identified by a non-zero hWnd, starts fully off-screen so it never
        /// flashes into view before OnShown closes it.
        /// </summary>
        public FormMain(bool hideWindow, int updateLevel, IntPtr hWnd)
        {
            // Must run first: it sets ClientSize to 996 by 680, and p_Bitmap below is sized from
            // that value.
            this.InitializeComponent();

            try
            {
                Backend.Global.LogEvent(this.GetType(), "RensaRix initializing, Platform: " + Shared.Platform.Name + ", Version: "
                    + Environment.OSVersion.VersionString, false, false, ".ctor");
                Backend.Global.LogEvent(this.GetType(), string.Format("Hide window: {0}, Handle: {1}", hideWindow, hWnd), false, false,
                    ".ctor");

                this.p_Alpha = 0;
                this.p_Bitmap = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
                this.p_ButtonValue = Win32.ButtonValues.None;
                this.p_Control = null;
                this.p_BackgroundColor1 = Color.FromArgb(239, 244, 247);
                this.p_BackgroundColor2 = Color.FromArgb(239, 244, 247);
                this.p_FrameColor = Color.Black;
                this.p_TextColor = Color.Black;
                this.p_HideWindow = hideWindow;
                this.p_HWnd = hWnd;
                this.p_Loaded = false;
                this.p_SavedLocation = new Point();
                this.p_StartTime = DateTime.Now;
                // Fade timer at 50 ms. A fade from 0 to 1 in steps of 0.1 takes about ten to
                // eleven ticks, roughly half a second. Only UnloadUI(true) starts it, and LoadUI
                // stops it.
                this.p_TimerAlpha = new Timer();
                this.p_TimerAlpha.Interval = 50;
                this.p_TimerAlpha.Tick += this.p_TimerAlpha_Tick;
                // Ticks once a minute to check whether a day has passed since p_StartTime; LoadUI
                // starts it.
                this.p_TimerLog = new Timer();
                this.p_TimerLog.Interval = 60000;
                this.p_TimerLog.Tick += this.p_TimerLog_Tick;
                this.p_UpdateLevel = updateLevel;

                // With no running instance the window is centered. Otherwise it is placed just
                // beyond the top-left corner of the combined monitor area.
                if (this.p_HWnd.Equals(IntPtr.Zero))
                {
                    // No instance
                    this.StartPosition = FormStartPosition.CenterScreen;
                }
                else
                {
                    // Existing instance
                    this.StartPosition = FormStartPosition.Manual;

                    var x = 0;
                    var y = 0;

                    // Finds the smallest left and top edges over all monitors. Because x and y
                    // start at 0, the result is never positive. Example: monitors at (-1920, 0)
                    // and (0, 0) with a 1012 by 719 window give a location of (-2932, -719).
                    foreach (var screen in Screen.AllScreens)
                    {
                        if (screen.Bounds.Left < x)
                            x = screen.Bounds.Left;

                        if (screen.Bounds.Top < y)
                            y = screen.Bounds.Top;
                    }

                    this.Location = new Point(x - this.Width, y - this.Height);
                }

                Backend.Global.LogEvent(this.GetType(), string.Format("RensaRix opening, Displays: {0}, Primary: {1}, Size: {2}x{3}",
                    Screen.AllScreens.Length, Screen.PrimaryScreen.DeviceName, Screen.PrimaryScreen.Bounds.Width,
                    Screen.PrimaryScreen.Bounds.Height), false, false, ".ctor");
            }
            catch (Exception ex)
            {
                // Failures are only logged; the form is still built with whatever fields were
                // assigned before the exception.
                Backend.Global.LogEvent(this.GetType(), ex, false, true, ".ctor");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read-only views of internal state; none of them has a setter.
        /// </summary>
        public float Alpha { get { return this.p_Alpha; } }

        public Bitmap Bitmap { get { return this.p_Bitmap; } }

        public UserControl Control { get { return this.p_Control; } }

        public bool Loaded { get { return this.p_Loaded; } }

        public int UpdateLevel { get { return this.p_UpdateLevel; } }

        #endregion

        #region Overrides

        /// <summary>
        /// Disposes only the designer container; the timers and the snapshot bitmap are released in
        /// OnFormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Redraws the frame on activation. On Windows 10 but not 11, with a control loaded, it
        /// also sends the control a WindowFrameData built with true, marshaled into unmanaged
        /// memory whose pointer travels as lParam of MSG_FRAME_DATA.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            try
            {
                this.UpdateFrame();

                // Windows 11 colors its caption through DWM in UpdateFrame, and Linux has no
                // custom frame, so only Windows 10 needs this exchange.
                if (!Shared.Platform.IsWindows11Plus && Shared.Platform.IsWindows10Plus && this.p_Control != null)
                {
                    var data = new WindowFrameData(true);
                    var lParam = Marshal.AllocHGlobal(Marshal.SizeOf(data));

                    // fDeleteOld is false because the block was just allocated and holds no
                    // earlier structure to release. When this form receives the same message, its
                    // own handler frees the block after reading it.
                    Marshal.StructureToPtr(data, lParam, false);

                    Win32.SendMessage(this.p_Control.Handle, WM_USER, (IntPtr)MSG_FRAME_DATA, lParam);
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnActivated));
            }

            base.OnActivated(e);
        }

        /// <summary>
        /// Mirrors OnActivated, but builds WindowFrameData with false and does not call UpdateFrame
        /// first.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            try
            {
                if (!Shared.Platform.IsWindows11Plus && Shared.Platform.IsWindows10Plus && this.p_Control != null)
                {
                    var data = new WindowFrameData(false);
                    var lParam = Marshal.AllocHGlobal(Marshal.SizeOf(data));

                    Marshal.StructureToPtr(data, lParam, false);

                    Win32.SendMessage(this.p_Control.Handle, WM_USER, (IntPtr)MSG_FRAME_DATA, lParam);
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnDeactivate));
            }

            base.OnDeactivate(e);
        }

        /// <summary>
        /// OnFormClosing runs before this and needs p_Bitmap for UnloadUI's snapshot, so the bitmap
        /// can only be disposed here. The timers are disposed and the fields set to null.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                this.p_TimerLog.Dispose();
                this.p_TimerLog = null;

                this.p_TimerAlpha.Dispose();
                this.p_TimerAlpha = null;

                this.p_Bitmap.Dispose();
                this.p_Bitmap = null;

                Backend.Global.LogEvent(this.GetType(), "RensaRix closed successfully", false, false, nameof(OnFormClosed));
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnFormClosed));
            }

            base.OnFormClosed(e);
        }

        /// <summary>
        /// Unloads the control, snapshotting it into p_Bitmap without starting the fade, and logs
        /// the run time. Closing is never cancelled here. When no control was loaded, as in a
        /// second instance, UnloadUI returns false and the failure message is logged.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            try
            {
                var currentTime = DateTime.UtcNow;
                var processTime = Process.GetCurrentProcess().StartTime;
                // Both times are in UTC, so a local clock or time-zone change during the run does
                // not skew the run time.
                var runTime = currentTime - processTime.ToUniversalTime();

                if (this.UnloadUI(false))
                {
                    this.p_Loaded = false;

                    Backend.Global.LogEvent(this.GetType(), "RensaRix closing, Run-time: " + Universal.ConvertTime(runTime, true, true),
                        false, false, nameof(OnFormClosing));
                }
                else
                {
                    Backend.Global.LogEvent(this.GetType(), "Failure unloading UI", false, false, nameof(OnFormClosing));
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnFormClosing));
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Runs once the handle exists, which UpdateFrame needs for every branch. On Windows 10,
        /// passing true switches on the DWM non-client-paint attribute so the WM_NCPAINT drawing
        /// becomes visible.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            this.UpdateFrame(true);

            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Opens the support page through the system shell before the base handler runs.
        /// </summary>
        protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
        {
            Process.Start(SupportUrl);

            base.OnHelpButtonClicked(e);
        }

        /// <summary>
        /// HideWindow turns off ShowInTaskbar before moving the form off-screen, so this check
        /// keeps the parked position from replacing the saved one.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            try
            {
                if (this.ShowInTaskbar)
                    this.p_SavedLocation = this.Location;
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnLocationChanged));
            }

            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Draws only when no child controls are present, that is after UnloadUI. It stretches the
        /// snapshot over the client area and lays a gray overlay over it whose alpha is derived
        /// from p_Alpha through Universal.Percent. Color.FromArgb throws when that alpha falls
        /// outside 0 to 255, and the catch below logs it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (this.Controls.Count.Equals(0))
                {
                    e.Graphics.DrawImage(this.p_Bitmap, 0, 0, this.ClientSize.Width, this.ClientSize.Height);

                    if (this.p_Alpha > 0)
                    {
                        using (var solidBrush = new SolidBrush(Color.FromArgb(Convert.ToInt32(Universal.Percent(this.p_Alpha, 1, 200)),
                            Color.Gray)))
                            e.Graphics.FillRectangle(solidBrush, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
                    }
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnPaint));
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// The frame is redrawn on resize only once a control is hosted.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (this.p_Control != null)
            {
                this.UpdateFrame();
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Saves the starting position, hides to the tray if that was requested, then either loads
        /// the control or hands off to the existing instance and closes.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            try
            {
                this.p_SavedLocation = this.Location;

                if (this.p_HideWindow)
                    this.HideWindow();

                if (this.p_HWnd.Equals(IntPtr.Zero))
                {
                    if (this.LoadUI())
                    {
                        this.p_Loaded = true;

                        Backend.Global.LogEvent(this.GetType(), "2/5 RensaRix opened successfully", false, false, nameof(OnShown));
                    }
                    else
                    {
                        Backend.Global.LogEvent(this.GetType(), "Failure loading UI", false, false, nameof(OnShown));
                    }
                }
                else
                {
                    Backend.Global.LogEvent(this.GetType(), "Multiple instance(s) found, closing...", false, false, nameof(OnShown));

                    // The lParam carries this form's own stored handle. The receiving instance's
                    // handler reloads its control and shows itself centered.
                    if (this.p_HWnd.ToInt32() > 1) // Accounting for MinWin handles (system resource handles)
                        Win32.SendMessage(this.p_HWnd, WM_USER, (IntPtr)MSG_SET_WINDOW_FRONT, this.p_HWnd);

                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(OnShown));
            }

            base.OnShown(e);
        }

        /// <summary>
        /// Every message still reaches base.WndProc at the end, except in three early returns: the
        /// two custom hit-test results and the forwarded close command. Returning there keeps
        /// base.WndProc from replacing m.Result or running the default close.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                // Shared by several cases. In WM_NCPAINT, screenWidth holds the alpha of the
                // current highlight overlay rather than a width.
                var buttonSize = new Size();
                var windowRect = new Win32.RECT();
                var clientRect = new Win32.RECT();
                var leftPos = 0;
                var rightPos = 0;
                var screenWidth = 0;

                switch (m.Msg)
                {
                    // Custom hit testing for the drawn caption, used on Windows 10 but not 11.
                    // Anything not on the menu or help button falls through to default hit
                    // testing.
                    case WM_NCHITTEST:
                        {
                            if (!Shared.Platform.IsWindows11Plus && Shared.Platform.IsWindows10Plus)
                            {
                                Win32.GetClientRect(m.HWnd, out clientRect);
                                Win32.GetWindowRect(m.HWnd, out windowRect);

                                // A custom button is twice the small-caption width plus 2 by the
                                // small-caption height plus 2. Example: with both metrics at 18
                                // the button is 38 by 20.
                                buttonSize = new Size((Win32.GetSystemMetrics(Win32.SystemMetric.SM_CXSMSIZE) * 2) + 2,
                                    Win32.GetSystemMetrics(Win32.SystemMetric.SM_CYSMSIZE) + 2);

                                // lParam packs the screen x in its low word and y in its high
                                // word. The cast through short keeps negative coordinates on
                                // monitors left of or above the primary. Subtracting Bounds makes
                                // the point window-relative.
                                var pt = new Point(unchecked((short)(m.LParam.ToInt32() & 0xffff)) - this.Bounds.X,
                                    unchecked((short)((m.LParam.ToInt32() >> 16) & 0xffff)) - this.Bounds.Y);

                                // Half the width difference between window and client, i.e. the
                                // side border width; a 1012-wide window with a 996-wide client
                                // gives 8.
                                leftPos = ((windowRect.Right - windowRect.Left) - (clientRect.Right - clientRect.Left)) / 2;

                                // Menu button
                                if (pt.X < ((buttonSize.Width / 2) + 2) && pt.Y <= buttonSize.Height)
                                {
                                    // HTOBJECT marks the menu button, the top-left region narrower
                                    // than half a button plus 2 (x below 21 and y up to 20 in the
                                    // example). Later non-client mouse messages then carry this
                                    // code in wParam.
                                    m.Result = (IntPtr)Win32.HitTestValues.HTOBJECT;
                                    return;
                                }

                                // Help button
                                leftPos += (buttonSize.Width * 3) + (buttonSize.Width / 2);
                                // Left edge of the help area, three and a half buttons plus the
                                // border in from the right. Continuing the example: 8 + 114 + 19 =
                                // 141, so rightPos is 1012 - 141 - 1 = 870 and help covers x from
                                // 871 to 890. WM_NCPAINT uses the same formula, so drawn and
                                // clickable areas line up.
                                rightPos = this.Width - leftPos - 1;

                                if (pt.X > rightPos && pt.X <= (rightPos + (buttonSize.Width / 2) + 1) && pt.Y <= buttonSize.Height)
                                {
                                    m.Result = (IntPtr)Win32.HitTestValues.HTHELP;
                                    return;
                                }
                            }
                        }
                        break;
                    // Updates the hover or press state of the custom buttons and triggers a
                    // repaint. For non-client messages wParam is the hit-test code. For
                    // WM_LBUTTONUP it carries key-state flags, which the same cast reads as a
                    // code.
                    case WM_NCMOUSEMOVE:
                    case WM_NCLBUTTONDOWN:
                    case WM_LBUTTONUP:
                        if (!Shared.Platform.IsWindows11Plus && Shared.Platform.IsWindows10Plus)
                        {
                            var mouseOverButton = false;
                            var hitTestValue = (Win32.HitTestValues)m.WParam.ToInt32();

                            // Accepts the minimize and maximize codes and the range from HTOBJECT
                            // to HTHELP, which under the standard Win32 values also contains
                            // HTCLOSE.
                            if ((hitTestValue >= Win32.HitTestValues.HTMINBUTTON && hitTestValue <= Win32.HitTestValues.HTMAXBUTTON)
                                || (hitTestValue >= Win32.HitTestValues.HTOBJECT && hitTestValue <= Win32.HitTestValues.HTHELP))
                            {
                                // The inactive caption state. A press beeps, except on close and
                                // minimize, which still pass on to default handling, and no button
                                // is highlighted.
                                if (this.p_BackgroundColor1.R.Equals(155) && this.p_BackgroundColor1.G.Equals(155)
                                    && this.p_BackgroundColor1.B.Equals(155))
                                {
                                    if (m.Msg.Equals(WM_NCLBUTTONDOWN) && !hitTestValue.Equals(Win32.HitTestValues.HTCLOSE)
                                        && !hitTestValue.Equals(Win32.HitTestValues.HTMINBUTTON))
                                        SystemSounds.Beep.Play();

                                    this.p_ButtonValue = Win32.ButtonValues.None;
                                }
                                else
                                {
                                    // Only WM_NCLBUTTONDOWN counts as a press; moves and button-up
                                    // produce the Over states.
                                    if (m.Msg.Equals(WM_NCLBUTTONDOWN))
                                        mouseOverButton = true;

                                    this.p_ButtonValue = this.GetButtonValue(hitTestValue, mouseOverButton);

                                    switch (this.p_ButtonValue)
                                    {
                                        case Win32.ButtonValues.HelpButtonDown:
                                            // The press acts immediately: help opens the support
                                            // page, and menu asks the hosted control to show its
                                            // menu.
                                            Process.Start(SupportUrl);
                                            break;
                                        case Win32.ButtonValues.MenuButtonDown:
                                            Win32.SendMessage(this.p_Control.Handle, WM_USER, (IntPtr)MSG_MENU,
                                                IntPtr.Zero);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Outside every button; HTNOWHERE maps to None in GetButtonValue
                                // and clears any highlight.
                                this.p_ButtonValue = this.GetButtonValue(Win32.HitTestValues.HTNOWHERE, false);
                            }

                            // Forces a WM_NCPAINT so the highlight follows the pointer.
                            this.UpdateFrame();
                        }
                        break;
                    case WM_NCMOUSELEAVE:
                        if (!Shared.Platform.IsWindows11Plus && Shared.Platform.IsWindows10Plus)
                        {
                            this.p_ButtonValue = this.GetButtonValue(Win32.HitTestValues.HTNOWHERE, false);
                            this.UpdateFrame();
                        }
                        break;
                    // Paints the entire window frame into an off-screen bitmap first, then copies
                    // it to the window DC in one DrawImage so the caption is not drawn piece by
                    // piece on screen.
                    case WM_NCPAINT:
                        if (!Shared.Platform.IsWindows11Plus && Shared.Platform.IsWindows10Plus)
                        {
                            var hDC = Win32.GetWindowDC(m.HWnd);

                            Win32.GetClientRect(m.HWnd, out clientRect);
                            Win32.GetWindowRect(m.HWnd, out windowRect);

                            buttonSize = new Size((Win32.GetSystemMetrics(Win32.SystemMetric.SM_CXSMSIZE) * 2) + 2,
                                Win32.GetSystemMetrics(Win32.SystemMetric.SM_CYSMSIZE) + 2);

                            leftPos = ((windowRect.Right - windowRect.Left) - (clientRect.Right - clientRect.Left)) / 2;

                            // Caption height: outer height minus client height minus both borders.
                            // Example: 719 - 680 - 16 = 23.
                            var top = this.Height - this.ClientSize.Height - (leftPos * 2);

                            screenWidth = 0;
                            // Same help-button position formula as in the hit test above.
                            rightPos = this.Width - (leftPos + (buttonSize.Width * 3) + (buttonSize.Width / 2)) - 1;

                            using (var bitmap = new Bitmap(this.Width, this.Height))
                            using (var bGraphics = Graphics.FromImage(bitmap))
                            {
                                Backend.Global.AdjustGraphicsParams(bGraphics, true);

                                // BEGIN FRAME
                                using (var linearGradientBrush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, 200),
                                    this.p_BackgroundColor1, this.p_BackgroundColor2, LinearGradientMode.Vertical))
                                using (var pen = new Pen(linearGradientBrush, top + leftPos))
                                {
                                    bGraphics.DrawLine(pen, 0, pen.Width / 2, this.Width, pen.Width / 2);
                                    pen.Width = leftPos;
                                    bGraphics.DrawLine(pen, this.Width - leftPos + (pen.Width / 2), top + leftPos,
                                        this.Width - leftPos + (pen.Width / 2), 200);
                                }

                                // Fills the full top strip, the left border and the bottom border
                                // up to x = 400 minus half the border width with
                                // p_BackgroundColor1.
                                using (var pen = new Pen(this.p_BackgroundColor1, top + leftPos))
                                {
                                    bGraphics.DrawLine(pen, 0, pen.Width / 2, this.Width, pen.Width / 2);
                                    pen.Width = leftPos;
                                    bGraphics.DrawLine(pen, 1 + (pen.Width / 2), top + leftPos, 1 + (pen.Width / 2), this.Height - leftPos);
                                    bGraphics.DrawLine(pen, 0, this.Height - leftPos + (pen.Width / 2), 400 - (leftPos / 2),
                                        this.Height - leftPos + (pen.Width / 2));
                                }

                                // Fills the right border from y = 200 down and the rest of the
                                // bottom border with p_BackgroundColor2.
                                using (var pen = new Pen(this.p_BackgroundColor2, top + leftPos))
                                {
                                    bGraphics.DrawLine(pen, this.Width - leftPos + (pen.Width / 2), 200,
                                        this.Width - leftPos + (pen.Width / 2), this.Height);
                                    bGraphics.DrawLine(pen, 400 - (leftPos / 2), this.Height - leftPos + (pen.Width / 2),
                                        this.Width - leftPos, this.Height - leftPos + (pen.Width / 2));
                                }

                                // Draws a one-pixel outline in the frame color around the window.
                                using (var pen = new Pen(this.p_FrameColor))
                                {
                                    bGraphics.DrawRectangle(pen, 1, 1, this.Width - 1, this.Height - 1);
                                    bGraphics.DrawLine(pen, 1, 0, 1, 1);
                                }
                                // END FRAME

                                switch (this.p_ButtonValue)
                                {
                                    case Win32.ButtonValues.MenuButtonDown:
                                        screenWidth = 75;
                                        break;
                                    case Win32.ButtonValues.MenuButtonOver:
                                        screenWidth = 25;
                                        break;
                                }

                                // BEGIN MENU BUTTON
                                if (screenWidth > 0)
                                {
                                    using (var solidBrush = new SolidBrush(Color.FromArgb(screenWidth, Color.Black)))
                                        bGraphics.FillEllipse(solidBrush, 1, 1, buttonSize.Width / 2, buttonSize.Width / 2);
                                }
                                // END MENU BUTTON

                                // Set our color channel values into the color matrix
                                var colorMatrix = new ColorMatrix();
                                // The diagonal entries scale the red, green and blue of every
                                // glyph image by values derived from the text color through
                                // Universal.Percent; Matrix33 keeps alpha as drawn.
                                colorMatrix.Matrix00 = Universal.Percent(this.p_TextColor.R, 255, 1);
                                colorMatrix.Matrix11 = Universal.Percent(this.p_TextColor.G, 255, 1);
                                colorMatrix.Matrix22 = Universal.Percent(this.p_TextColor.B, 255, 1);
                                colorMatrix.Matrix33 = 1;

                                // Attach our image attributes to the color matrix
                                using (var imageAttributes = new ImageAttributes())
                                {
                                    imageAttributes.SetColorMatrix(colorMatrix);

                                    // The menu glyph replaces the logo while the menu button is
                                    // hovered or pressed.
                                    switch (this.p_ButtonValue)
                                    {
                                        case Win32.ButtonValues.MenuButtonDown:
                                        case Win32.ButtonValues.MenuButtonOver:
                                            bGraphics.DrawImage(Resources.Menu, new Rectangle(6, 5, Resources.Menu.Width, Resources.Menu.Height),
                                                0, 0, Resources.Menu.Width, Resources.Menu.Height, GraphicsUnit.Pixel, imageAttributes);
                                            break;
                                        default:
                                            bGraphics.DrawImage(Resources.Logo, new Rectangle(6, 5, Resources.Logo.Width, Resources.Logo.Height),
                                                0, 0, Resources.Logo.Width, Resources.Logo.Height, GraphicsUnit.Pixel, imageAttributes);
                                            break;
                                    }

                                    // The title image sits just right of the menu button, half a
                                    // button width plus 2 in.
                                    bGraphics.DrawImage(Resources.Title, new Rectangle(buttonSize.Width / 2 + 2, 5, Resources.Title.Width,
                                        Resources.Title.Height), 0, 0, Resources.Title.Width, Resources.Title.Height, GraphicsUnit.Pixel,
                                        imageAttributes);

                                    // BEGIN HELP BUTTON
                                    screenWidth = 0;

                                    switch (this.p_ButtonValue)
                                    {
                                        case Win32.ButtonValues.HelpButtonDown:
                                            screenWidth = 75;
                                            break;
                                        case Win32.ButtonValues.HelpButtonOver:
                                            screenWidth = 25;
                                            break;
                                    }

                                    if (screenWidth > 0)
                                    {
                                        using (var solidBrush = new SolidBrush(Color.FromArgb(screenWidth, Color.Black)))
                                            bGraphics.FillEllipse(solidBrush, rightPos, 1, buttonSize.Width / 2, buttonSize.Width / 2);
                                    }

                                    Backend.Global.AdjustGraphicsParams(bGraphics, false);

                                    bGraphics.DrawImage(Resources.Help, new Rectangle(rightPos + (buttonSize.Width / 4) - 5, 7,
                                        Resources.Help.Width, Resources.Help.Height), 0, 0, Resources.Help.Width, Resources.Help.Height,
                                        GraphicsUnit.Pixel, imageAttributes);
                                    // END HELP BUTTON

                                    // BEGIN MINIMIZE BUTTON
                                    screenWidth = 0;
                                    // The minimize button starts half a button plus 1 pixel right
                                    // of the help area, and each later button one full button plus
                                    // 1 pixel further.
                                    rightPos += (buttonSize.Width / 2) + 1;

                                    switch (this.p_ButtonValue)
                                    {
                                        case Win32.ButtonValues.MinimizeButtonDown:
                                            screenWidth = 75;
                                            break;
                                        case Win32.ButtonValues.MinimizeButtonOver:
                                            screenWidth = 25;
                                            break;
                                    }

                                    if (screenWidth > 0)
                                    {
                                        using (var solidBrush = new SolidBrush(Color.FromArgb(screenWidth, Color.Black)))
                                            bGraphics.FillRectangle(solidBrush, rightPos, 1, buttonSize.Width, buttonSize.Height);
                                    }

                                    bGraphics.DrawImage(Resources.Minimize, new Rectangle(rightPos + (buttonSize.Width / 2) - 5, 7,
                                        Resources.Minimize.Width, Resources.Minimize.Height), 0, 0, Resources.Minimize.Width,
                                        Resources.Minimize.Height, GraphicsUnit.Pixel, imageAttributes);
                                    // END MINIMIZE BUTTON

                                    // BEGIN MAXIMIZE BUTTON
                                    screenWidth = 0;
                                    // The maximize glyph is drawn with no hover or press overlay.
                                    rightPos += buttonSize.Width + 1;

                                    bGraphics.DrawImage(Resources.Maximize, new Rectangle(rightPos + (buttonSize.Width / 2) - 5, 7,
                                        Resources.Maximize.Width, Resources.Maximize.Height), 0, 0, Resources.Maximize.Width,
                                        Resources.Maximize.Height, GraphicsUnit.Pixel, imageAttributes);
                                    // END MAXIMIZE BUTTON

                                    // BEGIN CLOSE BUTTON
                                    screenWidth = 0;
                                    rightPos += buttonSize.Width + 1;

                                    switch (this.p_ButtonValue)
                                    {
                                        // Close uses a red overlay, 125 when pressed and 175 when
                                        // hovered. Only while it shows is the matrix switched to
                                        // the White channels. The close glyph is drawn last, so
                                        // the change affects no other image.
                                        case Win32.ButtonValues.CloseButtonDown:
                                            screenWidth = 125;
                                            break;
                                        case Win32.ButtonValues.CloseButtonOver:
                                            screenWidth = 175;
                                            break;
                                    }

                                    if (screenWidth > 0)
                                    {
                                        using (var solidBrush = new SolidBrush(Color.FromArgb(screenWidth, Color.Red)))
                                            bGraphics.FillRectangle(solidBrush, rightPos, 1, buttonSize.Width, buttonSize.Height);

                                        colorMatrix.Matrix00 = Universal.Percent(Color.White.R, 255, 1);
                                        colorMatrix.Matrix11 = Universal.Percent(Color.White.G, 255, 1);
                                        colorMatrix.Matrix22 = Universal.Percent(Color.White.B, 255, 1);
                                        imageAttributes.SetColorMatrix(colorMatrix);
                                    }

                                    bGraphics.DrawImage(Resources.Close, new Rectangle(rightPos + (buttonSize.Width / 2) - 5, 7,
                                        Resources.Close.Width, Resources.Close.Height), 0, 0, Resources.Close.Width, Resources.Close.Height,
                                        GraphicsUnit.Pixel, imageAttributes);
                                    // END CLOSE BUTTON
                                }

                                // Copies the finished frame to the window DC; the ReleaseDC after
                                // this block matches the GetWindowDC above.
                                using (var graphics = Graphics.FromHdc(hDC))
                                {
                                    Backend.Global.AdjustGraphicsParams(graphics, false);

                                    graphics.DrawImage(bitmap, 0, 0, this.Width, this.Height);
                                }
                            }

                            Win32.ReleaseDC(m.HWnd, hDC);
                        }
                        break;
                    case WM_SYSCOMMAND:
                        if (Shared.Platform.IsWindows || Shared.Platform.IsLinux)
                        {
                            // With a control loaded, the system close command goes to the control
                            // instead of closing the form, and the early return skips default
                            // handling. The form closes or hides only when it later receives
                            // MSG_CLOSE_WINDOW. Without a control, the window closes normally.
                            if (m.WParam.ToInt32().Equals(SC_CLOSE) && this.p_Control != null)
                            {
                                // Let the UI handle the close request
                                Win32.SendMessage(this.p_Control.Handle, WM_USER, (IntPtr)MSG_CLOSE_WINDOW, string.Empty);
                                return;
                            }
                        }
                        break;
                    case WM_USER:
                        switch (m.WParam.ToInt32())
                        {
                            case MSG_CLOSE_WINDOW:
                                // lParam 1 hides the window to the tray; any other value closes
                                // the form.
                                if (m.LParam.ToInt32().Equals(1))
                                {
                                    // Minimize...
                                    m.Result = IntPtr.Zero;
                                    this.HideWindow();
                                }
                                else
                                {
                                    // Exit...
                                    this.Close();
                                }
                                break;
                            case MSG_FRAME_DATA:
                                {
                                    // lParam points to an unmanaged WindowFrameData. The colors
                                    // are read as ARGB integers, the frame is redrawn, and the
                                    // block is freed here, so a sender must allocate it with
                                    // AllocHGlobal and must not free it.
                                    var data = (WindowFrameData)Marshal.PtrToStructure(m.LParam, typeof(WindowFrameData));

                                    this.p_BackgroundColor1 = Color.FromArgb(data.BackgroundColor1);
                                    this.p_BackgroundColor2 = Color.FromArgb(data.BackgroundColor2);
                                    this.p_FrameColor = Color.FromArgb(data.FrameColor);
                                    this.p_TextColor = Color.FromArgb(data.TextColor);

                                    this.UpdateFrame();
                                    Marshal.FreeHGlobal(m.LParam);
                                }
                                break;
                            case MSG_HIDE_WINDOW:
                                this.HideWindow();
                                break;
                            // Sent by a second instance at startup: reload the hosted UI if
                            // present, then show the window centered.
                            case MSG_SET_WINDOW_FRONT:
                                if (this.p_Control != null)
                                {
                                    Win32.SendMessage(this.p_Control.Handle, WM_USER, (IntPtr)MSG_RELOAD_UI,
                                        new IntPtr(0));
                                }

                                this.ShowWindow(true);
                                break;
                            case MSG_SHOW_WINDOW:
                                // A positive lParam centers the window; zero or below restores the
                                // saved position.
                                this.ShowWindow((m.LParam.ToInt32() > 0));
                                break;
                            case MSG_UPDATE_NOW:
                                // lParam carries the update level handed to the installer, and the
                                // form closes even if the launch failed.
                                this.LaunchSetup(m.LParam.ToInt32());

                                // After launching setup exit...
                                this.Close();
                                break;
                            case MSG_REINITIALIZE_UI:
                                // This window must have already been loaded before the app was updated,
                                // so re-initialize before loading updated components...
                                if (this.LoadUI())
                                {
                                    this.p_Loaded = true;

                                    Backend.Global.LogEvent(this.GetType(), "2/5 RensaRix re-loaded successfully", false, false,
                                        nameof(WndProc));
                                }
                                else
                                {
                                    Backend.Global.LogEvent(this.GetType(), "Failure re-loading UI", false, false, nameof(WndProc));
                                }
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the message still passes to the base handler below.
                Backend.Global.LogEvent(this.GetType(), ex, false, false, nameof(WndProc));
            }

            base.WndProc(ref m);
        }

        #endregion

        #region Events

        /// <summary>
        /// Advances the fade by 0.1 per tick and stops the timer once p_Alpha reaches at least 1.
        /// Invalidate runs on every tick, including the stopping one, so OnPaint always shows the
        /// latest value.
        /// </summary>
        private void p_TimerAlpha_Tick(object sender, EventArgs e)
        {
            try
            {
                if (this.p_Alpha < 1.0f)
                    this.p_Alpha += 0.1f;
                else
                    this.p_TimerAlpha.Stop();

                this.Invalidate();
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(p_TimerAlpha_Tick));
            }
        }

        private void p_TimerLog_Tick(object sender, EventArgs e)
        {
            try
            {
                // Checked once a minute, so rotation happens on the first tick at or after one day
                // from p_StartTime. Because p_StartTime is reset to that tick's time, rotation can
                // drift by up to a minute a day.
                if (DateTime.Now >= this.p_StartTime.AddDays(1))
                {
                    this.p_StartTime = DateTime.Now;

                    Backend.Global.UpdateLogFile(this.p_Control);
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(p_TimerLog_Tick));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps a caption hit-test code and the press flag to a button state. Example: HTCLOSE with
        /// mouseDown false gives CloseButtonOver. Every other code, including HTNOWHERE, gives
        /// None.
        /// </summary>
        private Win32.ButtonValues GetButtonValue(Win32.HitTestValues hitTestValue, bool mouseDown)
        {
            try
            {
                switch (hitTestValue)
                {
                    case Win32.HitTestValues.HTCLOSE:
                        if (mouseDown)
                            return Win32.ButtonValues.CloseButtonDown;
                        else
                            return Win32.ButtonValues.CloseButtonOver;
                    case Win32.HitTestValues.HTHELP:
                        if (mouseDown)
                            return Win32.ButtonValues.HelpButtonDown;
                        else
                            return Win32.ButtonValues.HelpButtonOver;
                    case Win32.HitTestValues.HTMAXBUTTON:
                        if (mouseDown)
                            return Win32.ButtonValues.MaximizeButtonDown;
                        else
                            return Win32.ButtonValues.MaximizeButtonOver;
                    case Win32.HitTestValues.HTMINBUTTON:
                        if (mouseDown)
                            return Win32.ButtonValues.MinimizeButtonDown;
                        else
                            return Win32.ButtonValues.MinimizeButtonOver;
                    case Win32.HitTestValues.HTOBJECT:
                        if (mouseDown)
                            return Win32.ButtonValues.MenuButtonDown;
                        else
                            return Win32.ButtonValues.MenuButtonOver;
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(GetButtonValue));
            }

            return Win32.ButtonValues.None;
        }

        /// <summary>
        /// Starts the installer from the log folder with the runas verb through the shell, so
        /// elevation is requested. Level 1 gives "/update 1 /S", level 2 gives "/update 2", and
        /// zero or below gives no arguments.
        /// </summary>
        private void LaunchSetup(int updateLevel)
        {
            try
            {
                var pStartInfo = new ProcessStartInfo();

                if (updateLevel > 0)
                {
                    if (updateLevel.Equals(1))
                    {
                        pStartInfo.Arguments = string.Format("/update {0} /S", updateLevel);
                    }
                    else
                    {
                        pStartInfo.Arguments = string.Format("/update {0}", updateLevel);
                    }
                }

                pStartInfo.FileName = Backend.Global.LogFolder + Path.DirectorySeparatorChar + "RensaRixSetup.exe";
                pStartInfo.WorkingDirectory = Backend.Global.LogFolder;
                pStartInfo.Verb = "runas";
                pStartInfo.UseShellExecute = true;

                // Disposing the Process object only releases this side's handle; the started
                // installer keeps running.
                using (var process = new Process())
                {
                    process.StartInfo = pStartInfo;
                    process.Start();
                }
            }
            catch
            {
                // Non-issue
            }
        }

        /// <summary>
        /// Loads the assembly beside the executable and looks at its exported types in order. The
        /// first type with a public parameterless constructor that exposes a member declared by
        /// UserControl, meaning it derives from UserControl, is created and hosted. It returns
        /// false when a control is already loaded, the file is missing, no type qualifies, or
        /// loading throws.
        /// </summary>
        private bool LoadUI()
        {
            var setDataFile = Path.Combine(Application.StartupPath, "SolnoTia.dll");

            try
            {
                if ((this.p_Control == null) && File.Exists(setDataFile))
                {
                    foreach (var type in Assembly.LoadFile(setDataFile).GetExportedTypes())
                    {
                        var constructor = type.GetConstructor(Type.EmptyTypes);

                        if ((constructor != null) && constructor.IsPublic)
                        {
                            foreach (var memberInfo in type.GetMembers())
                            {
                                if (memberInfo.DeclaringType.Equals(typeof(UserControl)))
                                {
                                    var control = constructor.Invoke(null) as UserControl;

                                    this.Controls.Add(control);

                                    this.p_Control = control;
                                    // Passes startup values in Text as three quoted fields.
                                    // Example: log file L, startup path S and level 2 give "L" "S"
                                    // "2" with each field in double quotes.
                                    this.p_Control.Text = "\"" + Backend.Global.LogFile + "\" \"" + Application.StartupPath + "\" \"" +
                                        this.p_UpdateLevel + "\"";

                                    // Reading Handle for the log message creates the control's
                                    // handle here if it does not exist yet.
                                    Backend.Global.LogEvent(this.GetType(), "1/5 UI loaded successfully, Child handle: " +
                                        this.p_Control.Handle, false, false, nameof(LoadUI));

                                    // Stops any running fade, since the live control now covers
                                    // the snapshot, and starts the daily log check.
                                    this.p_TimerAlpha.Stop();
                                    this.p_TimerLog.Start();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(LoadUI));
            }

            return false;
        }

        /// <summary>
        /// Saves the position, hides the form and removes it from the taskbar, then parks it 10
        /// pixels beyond the leftmost and topmost monitor edges. Example: a single monitor at (0,
        /// 0) and a 1012 by 719 window give (-1022, -729). Finally it sends the control a tray
        /// notice as tooltip text.
        /// </summary>
        private void HideWindow()
        {
            try
            {
                Backend.Global.LogEvent(this.GetType(), "Hiding to system tray", false, false, nameof(HideWindow));

                this.p_SavedLocation = this.Location;
                this.Visible = false;
                this.ShowInTaskbar = false;

                var x = 0;
                var y = 0;

                foreach (var screen in Screen.AllScreens)
                {
                    if (screen.Bounds.Left < x)
                        x = screen.Bounds.Left;

                    if (screen.Bounds.Top < y)
                        y = screen.Bounds.Top;
                }

                this.Location = new Point(x - this.Width - 10, y - this.Height - 10);

                if (this.p_Control != null)
                {
                    Win32.SendMessage(this.p_Control.Handle, WM_USER, (IntPtr)MSG_TOOLTIP,
                        "RensaRix is still running in the background. The shield will appear green when you are connected to our" +
                        " secure network.");
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(HideWindow));
            }
        }

        /// <summary>
        /// Restores the window to the taskbar in normal state and brings it to the front.
        /// </summary>
        private void ShowWindow(bool center)
        {
            try
            {
                this.ShowInTaskbar = true;
                this.Visible = true;
                this.WindowState = FormWindowState.Normal;

                // Centers when asked, when the saved point is (0, 0), which Point.IsEmpty reports,
                // or when both coordinates are negative, as after HideWindow parks the form.
                // Example: a 1920 by 1040 working area and a 1012 by 719 window give (454, 161).
                if (center || this.p_SavedLocation.IsEmpty || (this.p_SavedLocation.X < 0 && this.p_SavedLocation.Y < 0))
                {
                    this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2,
                        Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
                }
                else
                {
                    this.Location = this.p_SavedLocation;
                }

                Backend.Global.BringToFront(this);

                // Clears any stale button highlight before repainting the frame.
                this.p_ButtonValue = Win32.ButtonValues.None;
                this.UpdateFrame();
                this.Invalidate();
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(ShowWindow));
            }
        }

        /// <summary>
        /// Snapshots the hosted control into p_Bitmap, then removes it, disposes it and clears
        /// p_Control, so OnPaint shows the snapshot from then on. With animate true the fade
        /// overlay restarts from 0. It returns false when no control is hosted or a step throws.
        /// </summary>
        private bool UnloadUI(bool animate)
        {
            try
            {
                if ((this.p_Control != null) && this.Controls.Contains(this.p_Control))
                {
                    this.p_Control.DrawToBitmap(this.p_Bitmap, new Rectangle(0, 0, this.p_Control.Width, this.p_Control.Height));

                    this.Controls.Remove(this.p_Control);
                    this.p_Control.Dispose();
                    this.p_Control = null;
                    this.p_Loaded = false;

                    Backend.Global.LogEvent(this.GetType(), "UI unloaded successfully", false, false, nameof(UnloadUI));

                    if (animate)
                    {
                        this.p_Alpha = 0;
                        this.p_TimerAlpha.Start();
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(UnloadUI));
            }

            return false;
        }

        /// <summary>
        /// Applies the platform's frame styling. On Linux it sets the window class. On Windows 11
        /// the frame and text colors go to the DWM caption and text attributes. On Windows 10,
        /// allowNCPaint turns on non-client painting once, and otherwise RedrawWindow with the
        /// Frame and UpdateNow flags makes WM_NCPAINT run straight away. Other platforms are left
        /// untouched.
        /// </summary>
        private void UpdateFrame(bool allowNCPaint = false)
        {
            try
            {
                if (Shared.Platform.IsLinux)
                {
                    NativeMethods.SetWmClass("rensarix", "RensaRix", this.Handle);
                }
                else if (Shared.Platform.IsWindows11Plus)
                {
                    var frameColor = new Win32.COLORREF(this.p_FrameColor.R, this.p_FrameColor.G, this.p_FrameColor.B);
                    var textColor = new Win32.COLORREF(this.p_TextColor.R, this.p_TextColor.G, this.p_TextColor.B);

                    Win32.DwmSetWindowAttribute(this.Handle, Win32.DWMWINDOWATTRIBUTE.CaptionColor, ref frameColor,
                        Marshal.SizeOf(typeof(Win32.COLORREF)));
                    Win32.DwmSetWindowAttribute(this.Handle, Win32.DWMWINDOWATTRIBUTE.TextColor, ref textColor,
                        Marshal.SizeOf(typeof(Win32.COLORREF)));
                }
                else if (Shared.Platform.IsWindows10Plus)
                {
                    if (allowNCPaint)
                    {
                        var ncPaint = 1;

                        Win32.DwmSetWindowAttribute(this.Handle, Win32.DWMWINDOWATTRIBUTE.AllowNCPaint, ref ncPaint, Marshal.SizeOf(typeof(int)));
                    }
                    else
                    {
                        Win32.RedrawWindow(this.Handle, IntPtr.Zero, IntPtr.Zero, Win32.RedrawWindowFlags.Invalidate
                            | Win32.RedrawWindowFlags.UpdateNow | Win32.RedrawWindowFlags.Frame);
                    }
                }
            }
            catch (Exception ex)
            {
                Backend.Global.LogEvent(this.GetType(), ex, false, true, nameof(UpdateFrame));
            }
        }

        /// <summary>
        /// Sets a fixed-border 996 by 680 client area, the help button, no maximize box, the
        /// default title and the same background color the constructor gives the caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(239, 244, 247);
            this.ClientSize = new Size(996, 680);
            this.DoubleBuffered = true;
            this.ForeColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = Resources.Icon_Main;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "RensaRix - Signed out";
            this.ResumeLayout(false);
        }

#endregion
    }
}
