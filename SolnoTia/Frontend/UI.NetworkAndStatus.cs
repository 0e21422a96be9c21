/*
 * Keeps the network, VPN status and layout parts of the UI control in step. UpdateNetwork compares
 * the online network with the one stored in p_Network, logs what changed and may start or stop the
 * VPN through ToggleVPN. UpdateVPNStatus fills the status labels from a VPNStatus, saves the local
 * location while disconnected, and then calls UpdateNetwork. UpdateTrustedNetworks and
 * UpdateThreats recompute control bounds. UpdateNetwork with updateTrustedNetworks set calls
 * UpdateTrustedNetworks, which calls UpdateNetwork(false, false) in turn, so the two never loop.
 * BusyOrWaiting is the gate UpdateNetwork checks first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using Microsoft.Win32;
using System.Diagnostics;
using System.ServiceProcess;
using System.Net.Http;
using Newtonsoft.Json;
using Microsoft.WindowsAPICodePack.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.WindowsAPICodePack.Taskbar;
using Path = System.IO.Path;
using File = System.IO.File;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        //private
        private void UpdateNetwork(bool updateTrustedNetworks = true, bool toggleVPN = false)
        {
            try
            {
                // Skip the whole pass while the communicator is busy or a dialog is shown; the
                // enabled-state checks are off here. With no communicator yet, BusyOrWaiting
                // returns false and the pass goes on.
                if (BusyOrWaiting(true, false)) { return; }

                // A null network means the machine is offline and leads to the reset branch below.
                Network network = Global.GetOnlineNetwork();
                if (network != null)
                {
                    // Networks named "RensaRix" or containing "Unidentified" never overwrite the
                    // label, and the same test below keeps them from starting an automatic
                    // connection.
                    if (!network.Name.Equals("RensaRix") && !network.Name.Contains("Unidentified"))
                    {
                        p_LabelNetworkDesc.Text = network.Name;
                    }

                    // A null p_Network means the previous pass saw no network, or an exception
                    // cleared it, so this network counts as newly established; only this branch
                    // calls ClientCountry.
                    if (p_Network == null)
                    {
                        ClientCountry();

                        Global.LogEvent(GetType(), "Network connection established: " + network.Name + " (" + network.Description + ")", false, false, false, "UpdateNetwork");
                        // Automatic connection needs stored login data and a caller that asked for
                        // toggling. The non-short-circuit & evaluates both sides, which here only
                        // reads a setting and a flag.
                        if (!string.IsNullOrEmpty(Properties.Settings.Default.LoginData) & toggleVPN)
                        {
                            // A manual disconnect skips only one automatic connection, because the
                            // flag is cleared at the end of every completed toggling pass.
                            if (p_ManualDisconnect)
                            {
                                Global.LogEvent(GetType(), "Disconnected manually, skipping automatic connection", false, false, false, "UpdateNetwork");
                            }
                            else if (!p_VPNStatus.Connected && !network.Name.Equals("RensaRix") && !network.Name.Contains("Unidentified"))
                            {
                                Global.LogEvent(GetType(), "Network established, connecting automatically...", false, false, false, "UpdateNetwork");
                                // The controls are switched to their busy state before ToggleVPN
                                // starts, passing the current connected flag and the button's
                                // animation state through.
                                UpdateControls(p_VPNStatus.Connected, true, false, true);
                                ToggleVPN(string.Empty, string.Empty, network, true, p_ButtonActivate.IsAnimating, false);
                            }
                        }
                    }
                    else
                    {
                        // Any difference in Description, NetworkId or Name counts as a change.
                        // Equal values fall to the still-connected branch, which may still connect
                        // automatically.
                        if (!p_Network.Description.Equals(network.Description) || !p_Network.NetworkId.Equals(network.NetworkId) || !p_Network.Name.Equals(network.Name))
                        {
                            Global.LogEvent(GetType(), "Network connection changed: " + network.Name + " (" + network.Description + ")", false, false, false, "UpdateNetwork");
                            if (!string.IsNullOrEmpty(Properties.Settings.Default.LoginData) & toggleVPN)
                            {
                                if (p_ManualDisconnect)
                                {
                                    Global.LogEvent(GetType(), "Disconnected manually, skipping automatic connection", false, false, false, "UpdateNetwork");
                                }
                                else if (!p_VPNStatus.Connected && !network.Name.Equals("RensaRix") && !network.Name.Contains("Unidentified"))
                                {
                                    Global.LogEvent(GetType(), "Network changed, connecting automatically...", false, false, false, "UpdateNetwork");
                                    UpdateControls(p_VPNStatus.Connected, true, false, true);
                                    ToggleVPN(string.Empty, string.Empty, network, true, p_ButtonActivate.IsAnimating, false);
                                }
                            }
                        }
                        else
                        {
                            Global.LogEvent(GetType(), "No network change, still connected: " + network.Name + " (" + network.Description + ")", false, false, false, "UpdateNetwork");
                            if (!string.IsNullOrEmpty(Properties.Settings.Default.LoginData) & toggleVPN)
                            {
                                if (p_ManualDisconnect)
                                {
                                    Global.LogEvent(GetType(), "Disconnected manually, skipping automatic connection", false, false, false, "UpdateNetwork");
                                }
                                else if (!p_VPNStatus.Connected && !network.Name.Equals("RensaRix") && !network.Name.Contains("Unidentified"))
                                {
                                    Global.LogEvent(GetType(), "No network change, connecting automatically...", false, false, false, "UpdateNetwork");
                                    UpdateControls(p_VPNStatus.Connected, true, false, true);
                                    ToggleVPN(string.Empty, string.Empty, network, true, p_ButtonActivate.IsAnimating, false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Offline: the labels fall back to the loopback address and "Unknown" until a
                    // later UpdateVPNStatus fills them again.
                    p_LabelIPDesc.Text = "127.0.0.1";
                    p_LabelNetworkDesc.Text = "Unknown";
                    p_LabelLocationDesc.Text = "Unknown";
                    p_LabelProviderDesc.Text = "Unknown";

                    if (p_Network != null)
                    {
                        Global.LogEvent(GetType(), "Network connection lost: " + p_Network.Name + " (" + p_Network.Description + ")", false, false, false, "UpdateNetwork");
                        // The VPN is toggled off only on a real loss (a network was stored
                        // before), only while connected and only on a toggling pass; ToggleVPN
                        // gets a null network.
                        if (p_VPNStatus.Connected & toggleVPN)
                        {
                            ToggleVPN("", "", null);
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "No network change, still disconnected", false, false, false, "UpdateNetwork");
                    }
                }

                // Stored after all comparisons, so the next pass compares against this network; a
                // null here makes the next online pass take the "established" branch.
                p_Network = network;
                if (toggleVPN)
                {
                    // Passes that do not toggle, such as those from UpdateTrustedNetworks and
                    // UpdateVPNStatus, leave the manual-disconnect flag in place so it still
                    // blocks the next toggling pass.
                    p_ManualDisconnect = false;
                }

                if (updateTrustedNetworks)
                {
                    UpdateTrustedNetworks();
                }
            }
            catch
            {
                // Any failure forgets the stored network and the manual-disconnect flag, so the
                // next pass handles the network as newly established and may connect.
                p_Network = null;
                p_ManualDisconnect = false;
            }
        }
        /// <summary>
        /// Sizes the real-time option box and shows its add-on controls. The box is 252 high when
        /// checked and collapses to 80 when unchecked. The seven add-on controls are shown only
        /// when the caller asks for them and the option is checked.
        /// </summary>
        private void UpdateRealTime(bool showAddons)
        {
            try
            {
                if (p_OptionRealTime.Checked)
                {
                    p_OptionRealTime.SetBounds(20, 400, 564, 252);
                }
                else
                {
                    p_OptionRealTime.SetBounds(20, 400, 564, 80);
                }

                p_CheckEmptyRecycleBin.Visible = showAddons && p_OptionRealTime.Checked;
                p_CheckCloseWebBrowser.Visible = showAddons && p_OptionRealTime.Checked;
                p_CheckCleanTempFiles.Visible = showAddons && p_OptionRealTime.Checked;
                p_CheckClearBrowsingData.Visible = showAddons && p_OptionRealTime.Checked;

                p_LabelIgnore.Visible = showAddons && p_OptionRealTime.Checked;
                p_TextIgnore.Visible = showAddons && p_OptionRealTime.Checked;
                p_ButtonIgnore.Visible = showAddons && p_OptionRealTime.Checked;
                Invalidate();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
        }
        /// <summary>
        /// Mirrors progress on the taskbar button of the parent window, on Windows only.
        /// Parent.Handle is read, so the control must already be placed in a parent; currentValue
        /// and maximumValue go through unchanged.
        /// </summary>
        private void UpdateTaskbar(TaskbarProgressBarState state, int currentValue, int maximumValue)
        {
            if (Platform.IsWindows)
            {
                TaskbarManager.Instance.SetProgressState(state);
                TaskbarManager.Instance.SetProgressValue(currentValue, maximumValue, Parent.Handle);
            }
        }
        /// <summary>
        /// Rebuilds the threat views from p_Threats. When save is set, it also replaces the
        /// persisted TerminatedThreats list with one XML entry per alert and writes the settings.
        /// Errors are swallowed silently.
        /// </summary>
        private void UpdateThreats(bool save)
        {
            try
            {
                int info = 0;

                // The category panel counts as showing threats only when its title starts with
                // "Terminated". The title set further down keeps that prefix, so the state
                // survives repeated calls.
                bool categoryActive = p_CategoryPanel.Text.StartsWith("Terminated");
                foreach (VirtualAlert virtualAlert in p_Threats)
                {
                    switch (virtualAlert.Severity)
                    {
                        case AlertSeverity.Low:
                            info++;
                            break;
                        case AlertSeverity.High:
                            info++;
                            break;
                        case AlertSeverity.Antivirus:
                            info++;
                            break;
                        default:
                            break;
                    }
                }

                // The badge shows every alert in p_Threats, whatever the category. The panel's
                // list is emptied and refilled below only while the threat category is active.
                p_ButtonThreats.Alerts = p_Threats.Count;
                p_CategoryPanel.Threats.Clear();

                info = 0;
                if (save)
                {
                    // Clearing first and re-adding every alert makes the stored list match
                    // p_Threats exactly, including when it is empty.
                    Properties.Settings.Default.TerminatedThreats.Clear();
                }
                if (p_Threats.Count > 0)
                {
                    for (int i = 0; i < p_Threats.Count; i++)
                    {
                        VirtualAlert virtualAlert = p_Threats[i];
                        if (save)
                        {
                            Properties.Settings.Default.TerminatedThreats.Add(virtualAlert.ToXml());
                        }

                        virtualAlert.UpdateFonts();
                        if (categoryActive)
                        {
                            p_CategoryPanel.Threats.Add(virtualAlert);
                        }

                        virtualAlert.Invalidate();
                    }
                }
                if (save)
                {
                    SaveLocalSettings();
                }
                if (categoryActive)
                {
                    // The count shown comes from the refilled panel list. For three alerts the
                    // title reads "Terminated threats (3)".
                    p_CategoryPanel.Text = string.Format("Terminated threats ({0})", p_CategoryPanel.Threats.Count);
                }

                // The X of the returned point shifts the header controls left. With X = 17,
                // dismiss-all and threats sit at 485, alerts at 531 and the no-connection label is
                // 547 wide.
                Point categoryPanel = p_CategoryPanel.UpdateBounds();

                p_ButtonDismissAll.SetBounds(502 - categoryPanel.X, 28, 36, 36);
                // Dismiss-all appears only when there is at least one threat and the threat
                // category is shown.
                p_ButtonDismissAll.Visible = ((p_Threats.Count > 0) & categoryActive);

                // A tip that is currently visible keeps its position; only a hidden one is moved
                // to the new offset.
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.SetBounds(478 - categoryPanel.X, 28, 80, 36);
                }

                // The threats button takes the same bounds as dismiss-all.
                p_ButtonThreats.SetBounds((502 - categoryPanel.X), 28, 36, 36);
                p_ButtonAlerts.SetBounds((548 - categoryPanel.X), 28, 36, 36);
                p_LabelNoConnection.SetBounds(20, 19, (564 - categoryPanel.X), 52);

                UpdateCategories();
                Invalidate();
            }
            catch
            { }
        }
        /// <summary>
        /// Lays out the trusted-networks page and refreshes the "Add" link for the current network.
        /// The page height is 538 plus the sum of all network row heights. When that is taller than
        /// the parent's client area, every width shrinks by the scrollbar width. For example, three
        /// rows of 60 give 718. In a 700-high parent with a 17-wide scrollbar, the panel becomes
        /// 583 wide and each option 547.
        /// </summary>
        private void UpdateTrustedNetworks()
        {
            try
            {
                // The panel may be null or the control disposed when this runs late, and then
                // nothing is laid out.
                if (p_CategoryPanel != null && !IsDisposed)
                {
                    int vertical = 0;
                    int networksHeight = 0;
                    foreach (VirtualNetwork virtualNetwork in p_CategoryPanel.Networks)
                    {
                        networksHeight += virtualNetwork.Height;
                    }

                    if (538 + networksHeight > this.Parent.ClientSize.Height)
                    {
                        vertical = SystemInformation.VerticalScrollBarWidth;
                    }

                    // The fixed layout is applied only while the option rows are visible.
                    // Otherwise only the label, network refresh and link below are updated.
                    if (p_OptionAlways.Visible)
                    {
                        p_CategoryPanel.SetBounds(p_CategoryPanel.Bounds.X, p_CategoryPanel.Bounds.Y, (600 - vertical), 538 + networksHeight);

                        p_ButtonDismissAll.SetBounds(502 - vertical, 28, 36, 36);
                        if (!p_TipInfo.Visible)
                        {
                            p_TipInfo.SetBounds(478 - vertical, 28, 80, 36);
                        }

                        p_ButtonThreats.SetBounds(502 - vertical, 28, 36, 36);
                        p_ButtonAlerts.SetBounds(548 - vertical, 28, 36, 36);
                        p_LabelNoConnection.SetBounds(20, 19, (564 - vertical), 52);
                        p_LabelBackgroundVPNSettings.SetBounds(20, 90, 564 - vertical, 42);
                        p_OptionOff.SetBounds(20, 170, (564 - vertical), 60);
                        p_OptionWiFi.SetBounds(20, 240, (564 - vertical), 60);
                        p_OptionUntrusted.SetBounds(20, 310, (564 - vertical), 60);
                        p_OptionAlways.SetBounds(20, 380, (564 - vertical), 60);
                    }

                    p_LabelTrustedNetworks.Text = string.Format("Trusted networks: {0}", p_CategoryPanel.Networks.Count);
                    
                    // Refreshes p_Network without toggling the VPN and without calling back into
                    // this method.
                    UpdateNetwork(false, false);
                    if (p_Network != null)
                    {
                        // The same names UpdateNetwork never connects to automatically also cannot
                        // be added as trusted.
                        p_LinkAddNetwork.Enabled = (!p_Network.Name.Equals("RensaRix") && !p_Network.Name.Contains("Unidentified"));
                        p_LinkAddNetwork.Text = ("Add \"" + p_Network.Name + "\"");
                        // Both the Graphics and the cloned format are disposed by their using
                        // blocks after the single measurement.
                        using (Graphics graphics = this.CreateGraphics())
                        {
                            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
                            {
                                format.Alignment = StringAlignment.Near;
                                format.LineAlignment = StringAlignment.Center;
                                format.Trimming = StringTrimming.EllipsisCharacter;

                                // The link sits 490 + networksHeight below the top, under the rows. Its width
                                // is the measured text, capped by a 540 layout width, plus 36.
                                p_LinkAddNetwork.SetBounds(20, (490 + networksHeight), Convert.ToInt32(graphics.MeasureString(p_LinkAddNetwork.Text, p_LinkAddNetwork.Font, 540, format).Width) + 36, 30);
                            }
                        }
                    }
                    else
                    {
                        // With no network the link is emptied, disabled and collapsed to zero
                        // size.
                        p_LinkAddNetwork.Enabled = false;
                        p_LinkAddNetwork.Text = string.Empty;
                        p_LinkAddNetwork.SetBounds(0, 0, 0, 0);
                    }
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
        }
        /// <summary>
        /// Shows a VPN status on the labels and location panel, then records it. A null status
        /// becomes a disconnected "Fastest" status built from the stored local fields, with zero
        /// counters. A disconnected status with the loopback endpoint takes the stored local
        /// values. Any other disconnected status overwrites them and is saved, so the last real
        /// local location is remembered. The null case saves nothing, because it skips the else-if.
        /// </summary>
        private void UpdateVPNStatus(VPNStatus vpnStatus, bool updateCurrentLocation, bool updateNetwork = true)
        {
            try
            {
                Global.LogEvent(GetType(), string.Format("DEBUG UpdateVPNStatus input vpnStatus: {0}", vpnStatus), false, false, false, "UpdateVPNStatus");

                if (vpnStatus == null)
                {
                    vpnStatus = new VPNStatus(false, ConnectionTypes.Fastest, Properties.Settings.Default.LocalCity, Properties.Settings.Default.LocalState,
                        Properties.Settings.Default.LocalCountry, Properties.Settings.Default.LocalCountryCode, Properties.Settings.Default.LocalEndpointIp,
                        Properties.Settings.Default.LocalISP, 0, 0, 0);
                }
                else if (!vpnStatus.Connected)
                {
                    // A null EndpointIp throws here. The catch logs it and skips the label
                    // updates, but VPNStatus is still assigned below.
                    if (vpnStatus.EndpointIp.Equals("127.0.0.1"))
                    {
                        vpnStatus.EndpointIp = Properties.Settings.Default.LocalEndpointIp;
                        vpnStatus.ISP = Properties.Settings.Default.LocalISP;
                        vpnStatus.City = Properties.Settings.Default.LocalCity;
                        vpnStatus.State = Properties.Settings.Default.LocalState;
                        vpnStatus.CountryName = Properties.Settings.Default.LocalCountry;
                        vpnStatus.CountryCode = Properties.Settings.Default.LocalCountryCode;
                    }

                    Properties.Settings.Default.LocalEndpointIp = vpnStatus.EndpointIp;
                    Properties.Settings.Default.LocalISP = vpnStatus.ISP;
                    Properties.Settings.Default.LocalCity = vpnStatus.City;
                    Properties.Settings.Default.LocalState = vpnStatus.State;
                    Properties.Settings.Default.LocalCountry = vpnStatus.CountryName;
                    Properties.Settings.Default.LocalCountryCode = vpnStatus.CountryCode;

                    SaveLocalSettings();
                }

                if (vpnStatus.Connected)
                {
                    p_LabelIPStatus.BackColor = Global.Background_Green;
                    p_LabelIPStatus.ForeColor = Global.LogoColor_Green;
                    p_LabelIPStatus.Text = "Protected";

                    p_LabelNetworkDesc.ForeColor = Global.LogoColor_Green;
                    p_LabelProviderDesc.Text = "RensaRix Networks";
                }
                else
                {
                    p_LabelIPStatus.BackColor = Global.Background_Yellow;
                    p_LabelIPStatus.ForeColor = Global.AntivirusTextColor;
                    p_LabelIPStatus.Text = "Exposed";

                    p_LabelNetworkDesc.ForeColor = Global.AntivirusTextColor;
                    if (!string.IsNullOrEmpty(vpnStatus.ISP))
                    {
                        p_LabelProviderDesc.Text = vpnStatus.ISP;
                    }
                    else
                    {
                        p_LabelProviderDesc.Text = "Unknown";
                    }
                }

                p_LabelIPDesc.Text = vpnStatus.EndpointIp;

                // The location reads "State, Country" when both are set, for example "Ontario,
                // Canada". With the state empty it reads the country alone; with the country empty
                // it reads "Unknown".
                if (!string.IsNullOrEmpty(vpnStatus.State) && !string.IsNullOrEmpty(vpnStatus.CountryName))
                {
                    p_LabelLocationDesc.Text = (vpnStatus.State + ", " + vpnStatus.CountryName);
                }
                else if (string.IsNullOrEmpty(vpnStatus.State) && !string.IsNullOrEmpty(vpnStatus.CountryName))
                {
                    p_LabelLocationDesc.Text = (vpnStatus.CountryName ?? "");
                }
                else
                {
                    p_LabelLocationDesc.Text = "Unknown";
                }

                // A kill-switch value above 1 is read as DateTime ticks and shown like "Active
                // since Mon 3:05 PM". A value of 0 or 1 counts as inactive.
                if ((long)vpnStatus.KillSwitchStatus > 1)
                {
                    DateTime dateTime = new DateTime((long)vpnStatus.KillSwitchStatus);

                    p_LabelKillSwitchDesc.ForeColor = Global.AntivirusTextColor;
                    p_LabelKillSwitchDesc.Text = ("Active since " + dateTime.ToString("ddd h:mm tt"));
                }
                else
                {
                    p_LabelKillSwitchDesc.ForeColor = Color.Black;
                    p_LabelKillSwitchDesc.Text = "Inactive";
                }

                if (!string.IsNullOrWhiteSpace(vpnStatus.CountryCode))
                {
                    if (vpnStatus.Connected)
                    {
                        // The name is "State, Code" plus a trailing space when the type is Fastest
                        // or the current location's name has no comma, and without the space
                        // otherwise. State "Texas" with code "US" gives "Texas, US " and "Texas,
                        // US".
                        if (vpnStatus.Type.Equals(ConnectionTypes.Fastest) || (p_CategoryPanel.CurrentLocation != null && !p_CategoryPanel.CurrentLocation.Country.Name.Contains(",")))
                        {
                            p_CategoryPanel.Tag = new VirtualLocation(new Country(vpnStatus.CountryCode, (vpnStatus.State + ", " + vpnStatus.CountryCode + " "), vpnStatus.CountryCode, vpnStatus.State, Global.VPNFlags[vpnStatus.CountryCode]));
                        }
                        else
                        {
                            p_CategoryPanel.Tag = new VirtualLocation(new Country(vpnStatus.CountryCode, (vpnStatus.State + ", " + vpnStatus.CountryCode), vpnStatus.CountryCode, vpnStatus.State, Global.VPNFlags[vpnStatus.CountryCode]));
                        }
                    }
                    else
                    {
                        // While disconnected, a Fastest status clears the tag. Otherwise the saved
                        // Country JSON is restored, and its flag is looked up again by country
                        // code.
                        if (vpnStatus.Type.Equals(ConnectionTypes.Fastest))
                        {
                            p_CategoryPanel.Tag = null;
                        }
                        else if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.Country))
                        {
                            Country country = JsonConvert.DeserializeObject((Properties.Settings.Default.Country), typeof(Country)) as Country;
                            country.Flag = Global.VPNFlags[country.CountryCode];

                            p_CategoryPanel.Tag = new VirtualLocation(country);
                        }
                        else
                        {
                            p_CategoryPanel.Tag = null;
                        }
                    }
                }
                else
                {
                    p_CategoryPanel.Tag = null;
                }

                // The panel's RaiseEvents is switched off while CurrentLocation is replaced and
                // switched back on after.
                if (updateCurrentLocation)
                {
                    p_CategoryPanel.RaiseEvents = false;

                    if (p_CategoryPanel.Tag != null)
                    {
                        VirtualLocation tag = p_CategoryPanel.Tag as VirtualLocation;
                        // A new VirtualLocation is built from the tag's Country, so the tag object
                        // and CurrentLocation are separate instances.
                        p_CategoryPanel.CurrentLocation = new VirtualLocation(tag.Country);
                    }
                    else
                    {
                        p_CategoryPanel.CurrentLocation = null;
                    }

                    p_CategoryPanel.RaiseEvents = true;
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }

            // Outside the try, so this runs even after a failure above. Assigning SavedStatus
            // first gives it the value p_VPNStatus held before the new status is assigned.
            SavedStatus = p_VPNStatus;
            VPNStatus = vpnStatus;

            if (updateNetwork)
            {
                // Refreshes the network labels without toggling the VPN or relaying out trusted
                // networks.
                UpdateNetwork(false, false);
            }
        }
        /// <summary>
        /// Reports whether work should wait. Without a communicator it always returns false.
        /// Otherwise a busy communicator always counts; dialogsVisible adds the open-dialog check,
        /// and enabled adds the category panel's and this control's Enabled state. A failure is
        /// logged and returns false.
        /// </summary>
        private bool BusyOrWaiting(bool dialogsVisible = true, bool enabled = true)
        {
            try
            {
                if (p_Communicator is null)
                {
                    return false;
                }

                if (enabled)
                {
                    if (dialogsVisible)
                    {
                        if (p_Communicator.IsBusy || DialogsVisible || !p_CategoryPanel.Enabled || !Enabled)
                        {
                            return true;
                        }
                    }
                    else if (p_Communicator.IsBusy || !p_CategoryPanel.Enabled || !Enabled)
                    {
                        return true;
                    }
                }
                else
                {
                    if (dialogsVisible)
                    {
                        if (p_Communicator.IsBusy || DialogsVisible)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (p_Communicator.IsBusy)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
            return false;
        }
        /// <summary>
        /// Starts an update or setup. On Windows it runs RensaRixSetup.exe from the log folder,
        /// elevated through the "runas" verb, which needs UseShellExecute. Level 1 passes "/update
        /// 1 /S", level 2 passes "/update 2", and 0 or below passes no arguments. A missing file is
        /// only logged. Elsewhere it sends an Update command with the quoted log folder and desktop
        /// path and blocks on Wait until it finishes.
        /// </summary>
        private void LaunchSetup(int updateLevel)
        {
            try
            {
                // The folder is created first because it serves as the setup's location, its
                // working directory and the path sent to the communicator.
                if (!Directory.Exists(Global.LogFolder))
                {
                    Directory.CreateDirectory(Global.LogFolder);
                }

                Global.LogEvent(GetType(), "Launching RensaRix Setup...", false, false, false, "LaunchSetup");
                if (Platform.IsWindows)
                {
                    string setup = Global.LogFolder + "\\RensaRixSetup.exe";
                    if (File.Exists(setup))
                    {
                        ProcessStartInfo processStartInfo = new ProcessStartInfo();
                        if (updateLevel > 0)
                        {
                            if (updateLevel.Equals(1))
                            {
                                processStartInfo.Arguments = $@"/update {updateLevel} /S";
                            }
                            else
                            {
                                processStartInfo.Arguments = $@"/update {updateLevel}";
                            }
                        }

                        processStartInfo.FileName = setup;
                        processStartInfo.WorkingDirectory = Global.LogFolder;
                        processStartInfo.Verb = "runas";
                        processStartInfo.UseShellExecute = true;

                        new Process()
                        {
                            StartInfo = processStartInfo
                        }
                        .Start();
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Setup not found: " + setup, false, false, false, "LaunchSetup");
                    }
                }
                else
                {
                    p_Communicator.SendCommand(CommandIDs.Update, ResponseIDs.None, $@"""{Global.LogFolder}"" ""{Environment.GetFolderPath(Environment.SpecialFolder.Desktop)}""", 100).Wait();
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
        }
        /// <summary>
        /// Writes the application settings. A failure is logged with its message and not rethrown,
        /// so callers carry on with unsaved values.
        /// </summary>
        private void SaveLocalSettings()
        {
            try
            {
                SolnoTia.Properties.Settings.Default.Save();
            }
            catch (Exception exception)
            {
                Global.LogEvent(GetType(), "Failure saving UI settings: " + exception.Message, false, false, false, "SaveLocalSettings");
            }
        }
        /// <summary>
        /// On Windows it asks cmd.exe to run "net start RensaRixService" elevated and returns
        /// without waiting for the service. On other platforms it only logs. The log folder is
        /// created first in both cases.
        /// </summary>
        private void StartService()
        {
            try
            {
                if (!Directory.Exists(Global.LogFolder))
                {
                    Directory.CreateDirectory(Global.LogFolder);
                }

                if (Platform.IsWindows)
                {
                    Global.LogEvent(GetType(), "Launching RensaRix Service...", false, false, false, "StartService");

                    ProcessStartInfo processStartInfo = new ProcessStartInfo();
                    processStartInfo.FileName = (Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\cmd.exe");
                    processStartInfo.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    processStartInfo.Arguments = "/c net start RensaRixService";
                    processStartInfo.Verb = "runas";
                    processStartInfo.UseShellExecute = true;

                    new Process()
                    {
                        StartInfo = processStartInfo
                    }
                    .Start();
                }
                else
                {
                    Global.LogEvent(GetType(), "Function not implemented on Linux", false, false, false, "StartService");
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, false, true); }
        }

        protected virtual void OnVPNConnectionStateChanged(EventArgs e)
        {

        }
        /// <summary>
        /// Logs the current p_VPNStatus through its string form; the event argument is not read.
        /// </summary>
        protected virtual void OnVPNStatusChanged(EventArgs e)
        {
            try
            {
                Global.LogEvent(GetType(), string.Format("VPN status changed: {0}", p_VPNStatus), false, false, false, "OnVPNStatusChanged");
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
        }

        protected virtual void OnSavedStatusChanged(EventArgs e)
        {
        }
    }
}
