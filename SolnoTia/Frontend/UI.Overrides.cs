using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Methods - Protected

        protected override void Dispose(bool disposing)
        {
            // Every teardown step shares one try. If one step throws, the remaining steps are
            // skipped, but base.Dispose always runs. The steps run on both the disposing and the
            // finalizer path.
            try
            {
                // Log event
                TimeSpan showTime = DateTime.UtcNow - p_StartTime;
                Global.LogEvent(GetType(), $"UI closing, Show-time: {Universal.ConvertTime(showTime, showDays: true, showHours: true)}", false, false, false, "Dispose");

                // Dispose of notification icon
                if (p_IconMain != null && !p_IconMain.IsDisposed)
                {
                    // Hiding the icon before disposing removes it from the tray area straight
                    // away.
                    p_IconMain.Visible = false;
                    p_IconMain.ContextMenu = null;
                    p_IconMain.Dispose();
                }

                // Stop transition timer if it is enabled
                if (p_TimerTransition.Enabled) p_TimerTransition.Stop();

                // Dispose of transition timer
                p_TimerTransition.Dispose();

                // Stop service timer if it is enabled
                if (p_TimerService.Enabled) p_TimerService.Stop();

                // Dispose of service timer
                p_TimerService.Dispose();

                // Stop timer if it is enabled
                if (p_TimerNoConnection.Enabled) p_TimerNoConnection.Stop();

                // Dispose of timer
                p_TimerNoConnection.Dispose();

                // Stop refresh timer if it is enabled
                if (p_TimerMain.Enabled) p_TimerMain.Stop();

                // Dispose of refresh timer
                p_TimerMain.Dispose();

                // Unwire communicator events
                p_Communicator.CommandReceived -= new CommandEventHandler(p_Communicator_CommandReceived);
                // Handlers are unwired before StopComms, so events raised while stopping never
                // reach this control.
                p_Communicator.Connected -= new CommunicatorEventHandler(p_Communicator_Connected);
                p_Communicator.Disconnected -= new CommunicatorEventHandler(p_Communicator_Disconnected);
                p_Communicator.IsBusyChanged -= new EventHandler(p_Communicator_IsBusyChanged);

                // Stop communication
                p_Communicator.StopComms();

                // Dispose of communicator
                p_Communicator.Dispose();

                // Clear cached data
                p_AddonsCached = null;
                p_AdvancedVPNSettingsCached = null;
                p_AntivirusSettingsCached = null;
                p_AppSettingsCached = null;
                p_LocationsCached = null;
                p_VPNSettingsCached = null;

                // Uninstall keyboard hook
                p_KeyboardHook.Uninstall(Handle);

                // Free loaded memory fonts
                Global.FreeMemoryFonts();

                // Log event
                Global.LogEvent(GetType(), "UI closed successfully, disposing", false, false, false, "Dispose");
            }
            catch
            {
                // Suppress dispose exceptions
            }

            base.Dispose(disposing);
        }

        public override void Draw(Graphics g, Point offset)
        {
            try
            {
                // Ensure graphics object is valid
                if (g != null && !g.IsClipEmpty && p_CategoryPanel != null && !IsDisposed)
                {
                    // Create draw rectangle
                    Rectangle drawRect = new Rectangle(offset.X + p_CategoryPanel.Left, offset.Y + p_CategoryPanel.Top, p_CategoryPanel.Width, ClientSize.Height);

                    // Adjust rendering properties
                    Global.AdjustGraphicsParams(g);

                    // Clear background
                    g.Clear(Color.White);

                    // Fill draw rectangle
                    if (p_CategoryPanel.Visible)
                    {
                        // The gradient goes from white at the top to BackColor at the bottom.
                        using (LinearGradientBrush fillBrush = new LinearGradientBrush(drawRect, Color.White, BackColor, LinearGradientMode.Vertical))
                            g.FillRectangle(fillBrush, drawRect);
                    }

                    // Draw all controls
                    foreach (VirtualControl control in VirtualControls)
                        control?.Draw(g, offset);

                    // Draw disable overlay
                    if (p_CategoryPanel.Visible && !p_CategoryPanel.Enabled)
                        using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb(150, Global.ControlColorLight)))
                            g.FillRectangle(fillBrush, drawRect);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "Draw");
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Determine alpha based upon enabled status
            float alpha = 1.0f;
            // When disabled, only these three bitmaps are faded, to 0.275 opacity.
            if (!Enabled)
                alpha = 0.275f;

            // Change graphic transparency
            p_BitmapLogo.Alpha = alpha;
            p_BitmapText1.Alpha = alpha;
            p_BitmapDetails1.Alpha = alpha;

            // Update cursor
            UpdateCursor();

            // Pass event to base
            base.OnEnabledChanged(e);
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            try
            {
                // Check for hot key events
                if (BusyOrWaiting(true, true))
                    return;

                // VPN - Toggle
                if (e.KeyData.Equals(Keys.Return) && p_ButtonActivate.Enabled)
                    ToggleVPN(string.Empty, string.Empty, null, false, p_ButtonActivate.IsAnimating, false, 0);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "OnPreviewKeyDown");
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            try
            {
                // Check for window control
                if (Parent is Form)
                {
                    // Update trusted networks screen
                    UpdateTrustedNetworks();

                    // Install keyboard hook
                    p_KeyboardHook.Install(Handle);
                }
                else
                {
                    // Uninstall keyboard hook
                    p_KeyboardHook.Uninstall(Handle);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "OnParentChanged");
            }

            base.OnParentChanged(e);
        }

        /// <summary>
        /// The window gets a new handle when it comes back from the tray, by whichever way it is
        /// shown: the keyboard hook is installed again on it.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (Parent is Form)
                p_KeyboardHook?.Refresh(Handle);
        }

        /// <summary>
        /// Returning the current location stops the control from scrolling a child into view when
        /// that child receives focus.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            // Return display rectangle location to freeze window
            return DisplayRectangle.Location;
        }

        /// <summary>
        /// Scroll messages are handled in two phases: the cases below lock the window before
        /// base.WndProc scrolls it, and the block after base.WndProc updates the bounds and unlocks
        /// only when updateBounds was set.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Local declarations
            bool updateBounds = false;
            SentryDetails sentryDetails = null;

            // Ensure message is valid
            try
            {
                switch (m.Msg)
                {
                    // WM_MOUSEWHEEL
                    // Occurs when mouse wheel is rolled
                    case 0x020A:

                        // Check for window lock
                        if (BusyOrWaiting(true, true))
                        {
                            // Returning here also skips base.WndProc, so the wheel does not scroll
                            // while busy. Zeroing Msg turns the message into WM_NULL for anything
                            // that reads it later through the ref.
                            m.Msg = 0;
                            return;
                        }

                        // Lock window restore
                        Global.LockWindow(this);

                        // Set flag to resume window restore
                        updateBounds = true;

                        break;

                    // WM_VSCROLL
                    // Occurs when the vertical scroll bar is used
                    case Win32.WM_VSCROLL:

                        // Check for window lock
                        if (BusyOrWaiting(true, true))
                        {
                            m.Msg = 0;
                            return;
                        }

                        // Determine message
                        switch (m.WParam.ToInt32())
                        {
                            // SB_LINEUP
                            case 0:

                                // Lock window restore
                                Global.LockWindow(this);

                                // Set flag to resume window restore
                                updateBounds = true;

                                // Refresh page
                                AutoScrollPosition = new Point(0, Math.Abs(AutoScrollPosition.Y) - 15);
                                break;

                            // SB_LINEDOWN
                            case 1:

                                // Lock window restore
                                Global.LockWindow(this);

                                // Set flag to resume window restore
                                updateBounds = true;

                                // Refresh page
                                AutoScrollPosition = new Point(0, Math.Abs(AutoScrollPosition.Y) + 15);
                                break;

                            // SB_ENDSCROLL
                            case 8:

                                // Update category panel
                                p_CategoryPanel.UpdateBounds();

                                // The end of a scroll only refreshes the panel bounds.
                                // updateBounds stays false, so no lock or unlock happens here.
                                break;

                            default:

                                // Lock window restore
                                Global.LockWindow(this);

                                // Set flag to resume window restore
                                updateBounds = true;

                                break;
                        }

                        break;

                    // WM_USER
                    // Occurs when other thread sends a message to RensaRix
                    case Win32.WM_USER:

                        // Determine message
                        switch (m.WParam.ToInt32())
                        {
                            // WM_SMTOTASKBAR
                            case 100:

                                // Check hide to tray setting
                                if (Settings.Default.HideToTray)
                                    // Send message to restore window
                                    Win32.SendMessage(Parent.Handle, Win32.WM_USER, new IntPtr(100), new IntPtr(1));
                                else
                                    // Close window
                                    CloseWindow(true, false);

                                break;

                            // WM_DWMCOMPOSITIONCHANGED
                            case 103:

                                // Cache frame data
                                WindowFrameData windowFrame = (WindowFrameData)Marshal.PtrToStructure(m.LParam, typeof(WindowFrameData));

                                // Update form focus
                                FocusChanged(true, windowFrame.Focused);

                                // Free allocated memory
                                Marshal.FreeHGlobal(m.LParam);

                                break;

                            // WM_RMTOTASKBAR
                            case 104:

                                // Cast parent
                                Form parent = Parent as Form;

                                // Ensure parent is valid
                                if (parent != null)
                                {
                                    // Show context menu
                                    p_ContextMenu.Show(parent, new Point());
                                }

                                break;

                            // WM_UPDATELOGFILE
                            case 200:

                                // Update Virtual log file
                                Global.LogFile = Marshal.PtrToStringAnsi(m.LParam);

                                // Send command to server to update log file
                                Command command = p_Communicator.SendCommand(CommandIDs.LogFile, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(new LogFileInfo(Global.AppPath, Global.LogFile)), 10).Result;

                                // Check command result
                                if (command != null)
                                {
                                    if (command.ResponseID.Equals(ResponseIDs.Response1))
                                        Global.LogEvent(GetType(), $"Log file updated: {Global.LogFile}", false, false, false, "WndProc");
                                    else
                                        Global.LogEvent(GetType(), $"Error updating log file, Response info: {command.Info}", false, false, false, "WndProc");
                                }
                                else
                                    Global.LogEvent(GetType(), "LogFile command failed, something went wrong", false, false, false, "WndProc");

                                break;

                            // WM_SENDERROR
                            case 400:

                                // Send error information
                                sentryDetails = JsonConvert.DeserializeObject<SentryDetails>(Marshal.PtrToStringAnsi(m.LParam));
                                RequestUserFeedback(sentryDetails.Data, sentryDetails.EventID, true);

                                break;

                            // WM_SENDWARNING
                            case 401:

                                // Send warning information
                                sentryDetails = JsonConvert.DeserializeObject<SentryDetails>(Marshal.PtrToStringAnsi(m.LParam));
                                RequestUserFeedback(sentryDetails.Data, sentryDetails.EventID, false);

                                break;

                            // WM_APPLYHOTKEYS
                            case 1000:

                                // Reinstall keyboard hook to apply changes
                                p_KeyboardHook.Refresh(Handle);

                                // Check notification toggle
                                if (Settings.Default.ShowNotification)
                                {
                                    // Cache string
                                    string msg = Marshal.PtrToStringAnsi(m.LParam);

                                    // Split message into title and body
                                    string title = string.Empty;
                                    string body = string.Empty;
                                    if (msg.Contains(". "))
                                    {
                                        // Parse string for title
                                        title = Universal.LeftOf(msg, ". ", Global.LogFile);

                                        // Parse string for body
                                        body = Universal.RightOf(msg, ". ", Global.LogFile);
                                    }

                                    // Reset notification toggle
                                    Settings.Default.ShowNotification = false;
                                    SaveLocalSettings();

                                    // Check if template is provided
                                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(body))
                                        // Enable notifications show
                                        ToastNotification(title, body, "RensaRix", msg, "https://support.vpn-client.example/support/solutions/articles/67000683398-hide-to-taskbar-tray-area");
                                    else
                                        // Enable notifications show using general template
                                        ToastNotification("RensaRix", msg);
                                }

                                break;

                            // WM_INITIALIZECOMPLETE
                            case 1001:

                                // Ensure category panel is hidden
                                ShowCategoryPanel(false, false, false, false, false, false);

                                // Check connection flag
                                if (p_VPNStatus.Connected)
                                {
                                    // Check if toast notification is being hidden
                                    if (m.LParam.ToInt32().Equals(0))
                                        // Connected initialization complete notification
                                        ToastNotification("RensaRix - VPN", $"Connected to {p_LabelLocationDesc.Text} since {Universal.LeftOf(p_ConnectedTime.ToLocalTime().ToLongDateString(), ", ", Global.LogFile)} {p_ConnectedTime.ToLocalTime().ToShortTimeString()}");
                                    else
                                        // Connected initialization complete notification
                                        ToastNotification("RensaRix - VPN", $"Connected to {p_LabelLocationDesc.Text} at {Universal.LeftOf(p_ConnectedTime.ToLocalTime().ToLongDateString(), ", ", Global.LogFile)} {p_ConnectedTime.ToLocalTime().ToShortTimeString()}");
                                }
                                else
                                {
                                    // Check login status
                                    if (!string.IsNullOrEmpty(Settings.Default.LoginData))
                                        // Not connected initialization complete notification
                                        ToastNotification("RensaRix - VPN", "Your internet traffic is exposed. Toggle the power button to connect, or choose your location to get started.");
                                    else
                                        // Not signed in initialization complete notification
                                        ToastNotification(string.Empty, string.Empty, "RensaRix", "Not signed in");
                                }

                                break;
                        }

                        break;

                    default:
                        // Send message to hook for handling
                        m.Msg = p_KeyboardHook.WndProc(ref m);
                        break;
                }

            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "WndProc");
            }

            // Pass message to base
            base.WndProc(ref m);

            try
            {
                // Check display parameters flag
                if (updateBounds)
                {
                    // Update window bounds
                    p_CategoryPanel.UpdateBounds();
                    // This runs after base.WndProc has applied the scroll, so the new position is
                    // what gets measured.
                    UpdateBounds(true);

                    // Unlock window
                    Global.LockWindow(null);

                    // Refresh window
                    p_CategoryPanel.Invalidate(false, true);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "WndProc");
            }
        }

        #endregion Methods - Protected

        #region Methods - Private

        private void p_Communicator_Connected()
        {
            try
            {
                // Check initialization state
                if (p_InitializationState < 1)
                {
                    // Update initialization
                    p_InitializationState = 1;

                    // Log event
                    Global.LogEvent(GetType(), $"3/5 Service connection established successfully, Retries: {p_ServiceRetries}", false, false, false, "p_Communicator_Connected");

                    // Establish async result - Update Virtual log file
                    Task result = Task.Run(() =>
                    {
                        // Send command to server to update log file
                        Command command = p_Communicator.SendCommand(CommandIDs.LogFile,
                                                                     ResponseIDs.Standby_SuccessFail,
                                                                     JsonConvert.SerializeObject(new LogFileInfo(Global.AppPath, Global.LogFile)),
                                                                     7).Result;

                        // Check command result
                        if (command != null)
                        {
                            // Response1 is the only response treated as success. Any other ID is
                            // logged with its Info text.
                            if (command.ResponseID.Equals(ResponseIDs.Response1))
                                Global.LogEvent(GetType(), "4/5 Log file updated successfully", false, false, false, "p_Communicator_Connected");
                            else
                                Global.LogEvent(GetType(), $"Error updating log file, Response info: {command.Info}", false, false, false, "p_Communicator_Connected");
                        }
                        else
                            Global.LogEvent(GetType(), "LogFile command failed, something went wrong", true, false, false, "p_Communicator_Connected");
                    });

                    // Wait for result...
                    while (!result.IsCompleted)
                        Application.DoEvents();
                }
                else
                {
                    // Log event
                    Global.LogEvent(GetType(), $"Service connection established successfully, Retries: {p_ServiceRetries}", false, false, false, "p_Communicator_Connected");

                    // Establish async result - Update Virtual log file
                    Task result = Task.Run(() =>
                    {
                        // Send command to server to update log file
                        Command command = p_Communicator.SendCommand(CommandIDs.LogFile,
                                                                     ResponseIDs.Standby_SuccessFail,
                                                                     JsonConvert.SerializeObject(new LogFileInfo(Global.AppPath, Global.LogFile)),
                                                                     5).Result;

                        // Check command result
                        if (command != null)
                        {
                            if (command.ResponseID.Equals(ResponseIDs.Response1))
                                Global.LogEvent(GetType(), $"Log file updated successfully", false, false, false, "p_Communicator_Connected");
                            else
                                Global.LogEvent(GetType(), $"Error updating log file, Response info: {command.Info}", false, false, false, "p_Communicator_Connected");
                        }
                        else
                            Global.LogEvent(GetType(), "LogFile command failed, something went wrong", true, false, false, "p_Communicator_Connected");
                    });

                    // Wait for result...
                    while (!result.IsCompleted)
                        Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_Communicator_Connected");
            }
        }

        #endregion Methods - Private

    }

}
