/*
 * Handles mouse events for the advanced VPN settings area of the UI control: it expands option
 * sections, shows info dialogs, edits the App Guard application list and the trusted-network list,
 * and drives the key regeneration, key verification and default port controls. Buttons that show a
 * tip share one pattern. MouseEnter places the shared p_TipInfo label at a fixed spot and shows it
 * only when Settings.Default.ShowInfoTips is on, MouseLeave hides it, and MouseMove calls one of
 * the two after testing the pointer against the button's bounds. Toggle, save and key actions go
 * through SaveCurrentSettings, RegeneratePublicKey and VerifyPublicKey with Category.None. Most
 * handlers catch any exception and pass it to Global.LogEvent instead of letting it escape the
 * event.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        /// <summary>
        /// Hands a click on the App Guard expand button to the App Guard option's click handler, so
        /// the button and the option row open the section through one shared path.
        /// </summary>
        private void p_ButtonAppGuard_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionAppGuard_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failure inside this handler does
                // not propagate out of the WinForms event.
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAppGuard_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // Returning early while the tip is already showing stops the label being moved and
                // repainted again on every move event inside the button.
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // The tip is placed at a fixed position and size in the parent's coordinates, not
                // beside the pointer; here it is 90 by 36 pixels at 426, 422.
                p_TipInfo.SetBounds(426, 422, 90, 36);
                p_TipInfo.Text = "Expand";
                // Visibility follows the user setting. With tips switched off the label stays
                // hidden, so the early-return check above never fires and this setup runs again on
                // each entry.
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                // Repaints the control so the change to the tip is drawn at once.
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAppGuard_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // With no tip showing there is nothing to hide, and returning here avoids a
                // needless repaint.
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAppGuard_MouseMove(object sender, MouseEventArgs e)
        {
            // Enter versus leave is decided from the move itself. A point inside
            // p_ButtonAppGuard.Bounds shows the tip and any other point hides it, so the tip can
            // be cleared by move events alone.
            if (p_ButtonAppGuard.Bounds.Contains(e.Location))
            {
                p_ButtonAppGuard_MouseEnter(sender, e);

                return;
            }

            p_ButtonAppGuard_MouseLeave(sender, e);
        }

        private async void p_ButtonAppGuardInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Awaits the user's choice. Result 1 (OK) does nothing, result 2 opens the support
                // article through Process.Start with the system's default handler, and any other
                // result skips both cases.
                switch (await p_MainDialog.Show("App Guard helps protect your system by shutting down applications that may leak private data across your public network without your knowledge.", "Application Guard", IconTypes.Information, "OK", "Visit our website"))
                {
                    case 1:
                        break;
                    case 2:
                        Process.Start("https://support.vendor.example/support/solutions/articles/67000683405-using-application-guard");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAppGuardInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // Info tips use a 100-pixel-wide box, wider than the 90 pixels of the Expand tips,
                // to fit the longer "More info" text.
                p_TipInfo.SetBounds(438, 112, 100, 36);
                p_TipInfo.Text = "More info";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAppGuardInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAppGuardInfo_MouseMove(object sender, MouseEventArgs e)
        {
            // The same bounds test as the other MouseMove handlers, applied to the App Guard info
            // button.
            if (p_ButtonAppGuardInfo.Bounds.Contains(e.Location))
            {
                p_ButtonAppGuardInfo_MouseEnter(sender, e);

                return;
            }

            p_ButtonAppGuardInfo_MouseLeave(sender, e);
        }

        private void p_ListAppGuard_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Remove is enabled only while at least one row is selected. An empty selection
                // disables the button, so the remove handler is normally reached with something to
                // remove.
                p_ButtonRemoveApp.Enabled = p_ListAppGuard.SelectedItems.Count > 0;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Lets the user pick one application file and rejects it if it is already listed or if its
        /// path contains a blocked name. Otherwise it stores the file's icon and adds a row that
        /// shows the title-cased name, with the directory in the second column.
        /// </summary>
        private async void p_ButtonAddApp_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Set by the scan below when an existing row rebuilds to the path the user chose.
                var isDuplicate = false;

                // The dialog is disposed when the using block ends, including on each early return
                // inside it.
                using (var ofd = new OpenFileDialog())
                {
                    ofd.AddExtension = true;
                    ofd.AutoUpgradeEnabled = true;
                    // CheckFileExists makes the dialog refuse a typed name that does not exist, so
                    // every later step works with an existing file.
                    ofd.CheckFileExists = true;
                    ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    ofd.Multiselect = false;
                    ofd.Title = "Add Application";

                    // Windows lists executables and every other platform lists .desktop launchers.
                    if (Platform.IsWindows)
                    {
                        ofd.Filter = "Applications (*.exe)|*.exe";
                    }
                    else
                    {
                        ofd.Filter = "Applications (*.desktop)|*.desktop";
                    }

                    // Cancelling or closing the dialog leaves the list unchanged.
                    if (!ofd.ShowDialog(this).Equals(DialogResult.OK))
                        return;

                    foreach (ListViewItem lvi in p_ListAppGuard.Items)
                    {
                        // The stored entry is rebuilt as directory sub-item + separator + display name +
                        // extension and compared case-insensitively with the chosen path. For
                        // example, "C:\Program Files\Foo\my app.exe" is listed as "My App" under
                        // "C:\Program Files\Foo", and both sides lower-case to the same text, so
                        // title-casing the name does not break the match.
                        var item = Path.Combine(lvi.SubItems[1].Text, lvi.Text + ".exe");
                        // On Linux the rebuilt path ends in .desktop instead, to match the
                        // launcher files that the filter offers there.
                        if (Platform.IsLinux)
                        {
                            item = Path.Combine(lvi.SubItems[1].Text, lvi.Text + ".desktop");
                        }

                        // Both sides are lower-cased with the current culture, so the comparison
                        // ignores letter case.
                        if (!item.ToLower().Equals(ofd.FileName.ToLower()))
                            continue;

                        isDuplicate = true;

                        break;
                    }

                    if (isDuplicate)
                    {
                        // Path.GetFileName keeps only the name and extension of the chosen file
                        // for the message.
                        await p_MainDialog.Show("Application '" + Path.GetFileName(ofd.FileName) + "' already found, please try again.", "Add Application", IconTypes.Information);

                        return;
                    }

                    // Any chosen path containing "rensarix", in any letter case, is rejected before
                    // an icon or item is added.
                    if (ofd.FileName.ToLower().Contains("rensarix"))
                    {
                        await p_MainDialog.Show("Application '" + Path.GetFileName(ofd.FileName) + "' is not allowed, please try again.", "Add Application", IconTypes.Information);

                        return;
                    }

                    // The icon is added before the row, so Images.Count - 1 below points at it.
                    // For example, with two icons already stored, the new icon gets index 2 and
                    // the row uses index 2.
                    p_ImageListAppGuard.Images.Add(Icon.ExtractAssociatedIcon(ofd.FileName));

                    // ToTitleCase with en-US capitalises each word of the file name, so "my app"
                    // is shown as "My App". The false argument ignores any culture overrides the
                    // user has set.
                    var info = new ListViewItem(new CultureInfo("en-US", false).TextInfo.ToTitleCase(Path.GetFileNameWithoutExtension(ofd.FileName)))
                    {
                        // The directory becomes sub-item 1, which the duplicate scan reads back.
                        // Sub-item 0 is the row text itself.
                        SubItems = { Path.GetDirectoryName(ofd.FileName) },
                        ImageIndex = p_ImageListAppGuard.Images.Count - 1
                    };

                    // The row is added only after both checks pass and its icon is in place.
                    p_ListAppGuard.Items.Add(info);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Removes each selected row from the App Guard list.
        /// </summary>
        private void p_ButtonRemoveApp_MouseClick(object sender, EventArgs e)
        {
            try
            {
                foreach (var selected in p_ListAppGuard.SelectedItems)
                {
                    ((ListViewItem)selected).Remove();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Saves when the toggle's animation finishes rather than at the click, so the save follows
        /// the completed state change.
        /// </summary>
        private void p_OptionSplitTunneling_AnimationEnded(object sender, EventArgs e)
        {
            SaveCurrentSettings((int)Category.None);
        }

        private void p_OptionSplitTunneling_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Only starts the toggle. Saving happens later, in the AnimationEnded handler.
                p_OptionSplitTunneling.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private async void p_ButtonSplitTunneling_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Same dialog pattern as the other info buttons: result 2 opens the split
                // tunneling support article, and result 1 closes the dialog with no further
                // action.
                switch (await p_MainDialog.Show("This allows you to use Wi-Fi and LAN (Local Area Network) devices while the VPN is connected. Otherwise, all traffic is routed through the VPN tunnel.", "Use Split Tunneling", IconTypes.Information, "OK", "Visit our website"))
                {
                    case 1:
                        break;
                    case 2:
                        Process.Start("https://support.vendor.example/support/solutions/articles/67000697143-using-split-tunneling");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonSplitTunneling_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // This tip is placed at 416, 242, a fixed spot for this button.
                p_TipInfo.SetBounds(416, 242, 100, 36);
                p_TipInfo.Text = "More info";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonSplitTunneling_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonSplitTunneling_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows or hides the split tunneling tip depending on whether the pointer lies inside
            // the button's bounds.
            if (p_ButtonSplitTunneling.Bounds.Contains(e.Location))
            {
                p_ButtonSplitTunneling_MouseEnter(sender, e);

                return;
            }

            p_ButtonSplitTunneling_MouseLeave(sender, e);
        }

        private void p_OptionIPv6Protection_AnimationEnded(object sender, EventArgs e)
        {
            // Like split tunneling, the IPv6 setting is saved only after its toggle animation
            // ends.
            SaveCurrentSettings((int)Category.None);
        }

        private void p_OptionIPv6Protection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Starts the IPv6 protection toggle. The save follows from the AnimationEnded
                // handler.
                p_OptionIPv6Protection.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private async void p_ButtonIPv6Protection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Result 2 opens the IPv6 support article. Any other result only closes the
                // dialog.
                switch (await p_MainDialog.Show("IPv6 Protection helps protect your system by preventing any data from leaking across your regular (IPv4) network without your knowledge.", "IPv6 Leak Protection", IconTypes.Information, "OK", "Visit our website"))
                {
                    case 1:
                        break;
                    case 2:
                        Process.Start("https://support.vendor.example/support/solutions/articles/67000683408-ipv6-leak-protection");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonIPv6Protection_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // The IPv6 info tip is placed at 416, 332, 90 pixels below the split tunneling
                // tip.
                p_TipInfo.SetBounds(416, 332, 100, 36);
                p_TipInfo.Text = "More info";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonIPv6Protection_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonIPv6Protection_MouseMove(object sender, MouseEventArgs e)
        {
            // Same bounds test as the other info buttons, applied to the IPv6 protection button.
            if (p_ButtonIPv6Protection.Bounds.Contains(e.Location))
            {
                p_ButtonIPv6Protection_MouseEnter(sender, e);

                return;
            }

            p_ButtonIPv6Protection_MouseLeave(sender, e);
        }

        /// <summary>
        /// Collapses the account, alerts and antivirus panels, then opens the VPN settings with the
        /// flag set used for auto-connect. The meaning of the seven booleans is defined by
        /// ShowVPNSettings.
        /// </summary>
        private void p_OptionAutoConnect_MouseClick(object sender, EventArgs e)
        {
            try
            {
                ShowAccountInfo(false);
                ShowAlertsPanel(false);
                ShowAntivirusSettings(false);

                // This combination differs from the one used for key regeneration below. Changing
                // a flag changes which VPN section is shown.
                ShowVPNSettings(true,
                                false,
                                true,
                                false,
                                false,
                                false,
                                false);

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnect_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The auto-connect button opens the same section as a click on its option row.
                p_OptionAutoConnect_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnect_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // Uses the same position and text as the App Guard expand tip, 426, 422 with
                // "Expand".
                p_TipInfo.SetBounds(426, 422, 90, 36);
                p_TipInfo.Text = "Expand";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnect_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnect_MouseMove(object sender, MouseEventArgs e)
        {
            // Picks enter or leave for the auto-connect button from the pointer position on each
            // move.
            if (p_ButtonAutoConnect.Bounds.Contains(e.Location))
            {
                p_ButtonAutoConnect_MouseEnter(sender, e);

                return;
            }

            p_ButtonAutoConnect_MouseLeave(sender, e);
        }

        private async void p_ButtonAutoConnectInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Result 2 opens the auto-connect support article. Result 1 does nothing.
                switch (await p_MainDialog.Show("This setting is disabled by default, you must enable it yourself. You can also choose to leave this option disabled if you prefer to connect manually instead.", "Auto-Connect", IconTypes.Information, "OK", "Visit our website"))
                {
                    case 1:
                        break;
                    case 2:
                        Process.Start("https://support.vendor.example/support/solutions/articles/67000698762-how-to-connect-automatically");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnectInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // Same position as the other info-button tips, 438, 112.
                p_TipInfo.SetBounds(438, 112, 100, 36);
                p_TipInfo.Text = "More info";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnectInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonAutoConnectInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonAutoConnectInfo.Bounds.Contains(e.Location))
            {
                p_ButtonAutoConnectInfo_MouseEnter(sender, e);

                return;
            }

            p_ButtonAutoConnectInfo_MouseLeave(sender, e);
        }

        private void p_OptionOff_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The four auto-connect options act as a radio group. Each click handler checks
                // its own option, gives it a drop shadow and clears the other three, so exactly
                // one stays selected after any of them runs.
                p_OptionOff.Checked = true;
                p_OptionOff.DropShadow = true;
                p_OptionWiFi.Checked = false;
                p_OptionWiFi.DropShadow = false;
                p_OptionUntrusted.Checked = false;
                p_OptionUntrusted.DropShadow = false;
                p_OptionAlways.Checked = false;
                p_OptionAlways.DropShadow = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_OptionWiFi_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Selects Wi-Fi and clears Off, Untrusted and Always, keeping the one-selected
                // rule.
                p_OptionOff.Checked = false;
                p_OptionOff.DropShadow = false;
                p_OptionWiFi.Checked = true;
                p_OptionWiFi.DropShadow = true;
                p_OptionUntrusted.Checked = false;
                p_OptionUntrusted.DropShadow = false;
                p_OptionAlways.Checked = false;
                p_OptionAlways.DropShadow = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_OptionUntrusted_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Selects Untrusted and clears the other three options.
                p_OptionOff.Checked = false;
                p_OptionOff.DropShadow = false;
                p_OptionWiFi.Checked = false;
                p_OptionWiFi.DropShadow = false;
                p_OptionUntrusted.Checked = true;
                p_OptionUntrusted.DropShadow = true;
                p_OptionAlways.Checked = false;
                p_OptionAlways.DropShadow = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_OptionAlways_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Selects Always and clears the other three options.
                p_OptionOff.Checked = false;
                p_OptionOff.DropShadow = false;
                p_OptionWiFi.Checked = false;
                p_OptionWiFi.DropShadow = false;
                p_OptionUntrusted.Checked = false;
                p_OptionUntrusted.DropShadow = false;
                p_OptionAlways.Checked = true;
                p_OptionAlways.DropShadow = true;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Adds the currently connected network to the trusted list. The list is capped at three
        /// entries and a network already on it is not added again.
        /// </summary>
        private async void p_LinkAddNetwork_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                var count = p_CategoryPanel.Networks.Count;

                // The add is blocked only when the count is exactly three. With 0, 1 or 2 entries
                // it proceeds.
                if (count.Equals(3))
                {
                    await p_MainDialog.Show("Only 3 networks allowed, remove one first and try again.", "Add trusted network");

                    return;
                }

                // UpdateNetwork(true) refreshes p_Network. If it is still null afterwards, there
                // is no connection to trust, so the no-connection state is shown and nothing is
                // added.
                UpdateNetwork(true);

                if (p_Network == null)
                {
                    NoInternetConnection(false, false);

                    return;
                }

                var isDuplicate = false;

                foreach (var network in p_CategoryPanel.Networks)
                {
                    // Names are compared exactly, so two entries that differ only in letter case
                    // are treated as different networks.
                    if (!((VirtualNetwork)network).Name.Equals(p_Network.Name))
                        continue;

                    isDuplicate = true;

                    break;
                }

                if (!isDuplicate)
                {
                    var vn = new VirtualNetwork(p_Network.Name);
                    // Each added entry is wired to NetworkClicked, so a later click on it offers
                    // to remove it.
                    vn.MouseClick += NetworkClicked;
                    vn.UpdateFonts();

                    // The new entry is already in the panel's collection when
                    // UpdateTrustedNetworks is called.
                    p_CategoryPanel.Networks.Add(vn);
                    vn.Invalidate();

                    UpdateTrustedNetworks();
                }
                else
                {
                    // A network with the same name is reported and the list is left unchanged.
                    await p_MainDialog.Show("Network '" + p_Network.Name + "' already found, please try again.", "Add trusted network");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Asks whether to remove the clicked trusted network. Only Yes (result 1) removes it,
        /// refreshes the trusted list and saves settings; No leaves the list and settings
        /// unchanged.
        /// </summary>
        private async void NetworkClicked(object sender, MouseEventArgs e)
        {
            // Clicks from any sender that is not a VirtualNetwork are ignored.
            if (sender is VirtualNetwork network)
            {
                // The buttons are passed as "Yes" then "No", so result 1 is Yes and result 2 is
                // No. The remaining arguments go to the dialog as given.
                switch (await p_MainDialog.Show("Remove network '" + network.Name + "'?", "Remove trusted network", IconTypes.Question, "Yes", "No", string.Empty, true, true, true, 2))
                {
                    case 1:
                        p_CategoryPanel.Networks.Remove(network);

                        UpdateTrustedNetworks();

                        // Saving follows the list update, so the removal is stored together with
                        // the refreshed trusted list.
                        SaveCurrentSettings((int)Category.None);

                        break;
                    case 2:
                        break;
                }
            }
        }

        private async void p_ButtonRegenerateKeyInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Result 2 opens the support article on key regeneration. Result 1 does nothing.
                switch (await p_MainDialog.Show("It is not necessary to regenerate this key manually unless you're having trouble connecting, or you are instructed to do so by our support team.", "Regenerate Key", IconTypes.Information, "OK", "Visit our website"))
                {
                    case 1:
                        break;
                    case 2:
                        Process.Start("https://support.vendor.example/support/solutions/articles/67000683409-regenerating-your-vpn-key");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKeyInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // Same fixed position as the other info tips.
                p_TipInfo.SetBounds(438, 112, 100, 36);
                p_TipInfo.Text = "More info";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKeyInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKeyInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonRegenerateKeyInfo.Bounds.Contains(e.Location))
            {
                p_ButtonRegenerateKeyInfo_MouseEnter(sender, e);

                return;
            }

            p_ButtonRegenerateKeyInfo_MouseLeave(sender, e);
        }

        private void p_LinkCopyKey_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The copy is skipped whenever BusyOrWaiting(true) returns true.
                if (BusyOrWaiting(true))
                    return;

                // Clipboard.SetText throws on a null or empty string. An empty key label therefore
                // ends in the catch and is logged, and the confirmation text is never set.
                Clipboard.SetText(p_LabelKeyGenerated1.Text);

                // The second key label is reused to confirm the copy.
                p_LabelKeyGenerated2.Text = "Encryption key copied to clipboard";
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKey2_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Regeneration is not started while BusyOrWaiting(true) returns true.
                if (BusyOrWaiting(true))
                    return;

                // Hides the category panel before the key is regenerated.
                ShowCategoryPanel(false, false, false, false, false, false);

                RegeneratePublicKey((int)Category.None);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonVerifyKey_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true))
                    return;

                // Verification uses the same busy guard and the same Category.None argument as
                // regeneration.
                VerifyPublicKey((int)Category.None);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Collapses the other panels and opens the VPN settings with the flag set used for the key
        /// regeneration section.
        /// </summary>
        private void p_OptionRegenerateKey_MouseClick(object sender, EventArgs e)
        {
            try
            {
                ShowAccountInfo(false);
                ShowAlertsPanel(false);
                ShowAntivirusSettings(false);

                ShowVPNSettings(false,
                                true,
                                false,
                                false,
                                false,
                                true,
                                false);

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKey1_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The first regenerate button opens the same section as its option row; it does
                // not regenerate the key itself.
                p_OptionRegenerateKey_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKey1_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                // This Expand tip sits 90 pixels lower than the other Expand tips, at 426, 512
                // instead of 426, 422.
                p_TipInfo.SetBounds(426, 512, 90, 36);
                p_TipInfo.Text = "Expand";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKey1_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonRegenerateKey1_MouseMove(object sender, MouseEventArgs e)
        {
            // Picks enter or leave for the first regenerate button from the pointer position.
            if (p_ButtonRegenerateKey1.Bounds.Contains(e.Location))
            {
                p_ButtonRegenerateKey1_MouseEnter(sender, e);

                return;
            }

            p_ButtonRegenerateKey1_MouseLeave(sender, e);
        }

        private async void p_ButtonDefaultPortInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Result 2 opens the default port support article. Result 1 does nothing.
                switch (await p_MainDialog.Show("This can help increase reliability, or unblock the connection if a certain port/protocol combination is blocked.", "Default Port", IconTypes.Information, "OK", "Visit our website"))
                {
                    case 1:
                        break;
                    case 2:
                        Process.Start("https://support.vendor.example/support/solutions/articles/67000692591-changing-your-default-port");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonDefaultPortInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                    return;

                p_TipInfo.BringToFront();
                p_TipInfo.SetBounds(438, 112, 100, 36);
                p_TipInfo.Text = "More info";
                p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonDefaultPortInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                    return;

                p_TipInfo.Visible = false;

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonDefaultPortInfo_MouseMove(object sender, MouseEventArgs e)
        {
            // Same bounds test as the other info buttons, applied to the default port info button.
            if (p_ButtonDefaultPortInfo.Bounds.Contains(e.Location))
            {
                p_ButtonDefaultPortInfo_MouseEnter(sender, e);

                return;
            }

            p_ButtonDefaultPortInfo_MouseLeave(sender, e);
        }

        private void p_ComboDefaultPort_PushedChanged(object sender, EventArgs e)
        {
            try
            {
                // Raises the combo to the top of the z-order whenever its pushed state changes, so
                // it is drawn above any overlapping sibling controls.
                p_ComboDefaultPort.BringToFront();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ComboDefaultPort_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Save is enabled only when the selection differs from p_SelectedIndex. For
                // example, with p_SelectedIndex at 2, choosing index 2 again disables Save and
                // choosing 0 enables it.
                p_ButtonSavePort.Enabled = !p_ComboDefaultPort.SelectedIndex.Equals(p_SelectedIndex);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_ButtonSavePort_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true))
                    return;

                // The chosen text is stored in Tag before SaveCurrentSettings runs, so Tag already
                // holds the new port text when the save happens.
                p_ComboDefaultPort.Tag = p_ComboDefaultPort.Text;

                SaveCurrentSettings((int)Category.None);

                // The panel closes after the save.
                ShowCategoryPanel(false, false, false, false, false, false);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }
    }
}
