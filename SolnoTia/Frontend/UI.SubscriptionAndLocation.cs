/*
 * Turns a fetched subscription record into the account screen's labels, badges, menu states and
 * saved feature flags, and sends the chosen server location to the backend.
 * ResetSubscriptionDetails runs in two modes. The full post-login pass fills the plan, price,
 * renewal and payment labels and swaps from the login panels to the main view. The unlockFeatures
 * pass only recomputes which features and menus are enabled. When no record arrives, it logs the
 * errors, logs out on an unauthorized status, or retries through UnlockFeatures or
 * GetSubscriptionDetails with a growing tries count up to Settings.Default.MaximumTries.
 * SaveCurrentLocation sends the current country and state over p_Communicator on a worker task,
 * pumps UI messages until that task ends, and hands the resulting location, errors and tries to
 * SaveCurrentLocationCompleted.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Media;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Methods ********************************************************************************

        #region Subroutines

        /// <summary>
        /// Applies one subscription-details response to the UI. subscriptionDetails and errors come
        /// from the caller's request, and loginData is needed both for a retry and for the name and
        /// e-mail labels in the full pass. unlockFeatures selects the reduced pass, firstTime
        /// allows the welcome or update toast, animate is passed on to panel hides, and tries
        /// counts the attempts already made.
        /// </summary>
        private void ResetSubscriptionDetails(SubscriptionDetails subscriptionDetails, List<ServerError> errors, LoginDataQL loginData, bool unlockFeatures, bool firstTime, bool animate, int tries)
        {
            try
            {
                // show means some plan is available or a trialing, active or non-renewing
                // subscription exists. show2 means add-ons or an antivirus-capable plan exist.
                // atv, plus and one mirror the Available flags of the Vpn, VpnPlus and Antivirus
                // usage entries.
                bool show = false, show2 = false, atv = false, plus = false, one = false;
                // state stays 3 unless a record arrives. It is read only at the end, where a
                // connected VPN is dropped for a non-plus account whose state isn't 3.
                int state = 3;
                if (subscriptionDetails != null && subscriptionDetails.Account != null)
                {
                    if (unlockFeatures) { Global.LogEvent(GetType(), "Features retrieved, E-mail: " + loginData.Email + ", Account ID: " + subscriptionDetails.Account.Id); }
                    else { Global.LogEvent(GetType(), "Subscription details retrieved, E-mail: " + loginData.Email + ", Account ID: " + subscriptionDetails.Account.Id); }

                    state = subscriptionDetails.VPNPlusState;
                    // The full pass rebuilds the renewal text from scratch so entries from an
                    // earlier call don't pile up. The unlock pass leaves it alone except for the
                    // inactive case below.
                    if (!unlockFeatures) { p_LabelAutoRenew.Clear(); }

                    if (subscriptionDetails.Account.Addons != null && subscriptionDetails.Account.Addons.Count > 0) { show2 = true; }

                    if (subscriptionDetails.Account.Usage != null)
                    {
                        atv = subscriptionDetails.Account.Usage.Vpn.Available;
                        plus = subscriptionDetails.Account.Usage.VpnPlus.Available;
                        one = subscriptionDetails.Account.Usage.Antivirus.Available;
                        // Add-on features are offered for either of the two higher plans even when
                        // Addons is empty.
                        if (plus || one) { show2 = true; }

                        if (atv || plus || one) { show = true; }

                        if (!unlockFeatures)
                        {
                            // A limit of 1 gives "1 user"; any other value, such as 5, gives "5
                            // users".
                            if (subscriptionDetails.Account.Usage.Users.Limit.Equals(1)) { p_LabelUsers3.Text = string.Format("{0} user", subscriptionDetails.Account.Usage.Users.Limit); }
                            else { p_LabelUsers3.Text = string.Format("{0} users", subscriptionDetails.Account.Usage.Users.Limit); }
                        }
                    }

                    if (subscriptionDetails.Account.Subscriptions != null)
                    {
                        // Only the first subscription in the list is examined, because the break
                        // at the end of this loop body leaves after one pass whatever its status.
                        foreach (ChargebeeSubscriptionQL cbs in subscriptionDetails.Account.Subscriptions)
                        {
                            string finalPrice = cbs.FinalPrice.ToString();
                            if (cbs.ItemPrices != null)
                            {
                                // Only the first item price matters, since the break at the bottom
                                // ends the loop after one item. In the unlock pass the loop exits
                                // before touching any label.
                                foreach (ChargebeeItemPriceQL itemPrice in cbs.ItemPrices)
                                {
                                    if (unlockFeatures) { break; }

                                    // An item name containing "family" in any letter case marks
                                    // the plan as Family; every other name reads Individual.
                                    if (itemPrice.Name.ToLower().Contains("family")) { p_LabelUsers2.Text = "Family"; }
                                    else { p_LabelUsers2.Text = "Individual"; }

                                    try
                                    {
                                        // Keeps at most two digits after the point by cutting, not
                                        // rounding: "12.999" becomes "12.99" and "15" stays "15".
                                        // For "12.5" the Substring length of 5 runs past the
                                        // 4-character string and throws, so the catch shows "12.5"
                                        // unchanged.
                                        if (finalPrice.Contains(".")) { p_LabelCharged2.Text = finalPrice.Substring(0, finalPrice.IndexOf(".") + 3) ?? ""; }
                                        else { p_LabelCharged2.Text = finalPrice ?? ""; }
                                    }
                                    catch { p_LabelCharged2.Text = finalPrice ?? ""; }

                                    // A period of 1 gives the adverb form, such as Monthly, while
                                    // a period of 3 with MONTH gives "3 Months". Unknown units
                                    // leave the previous billing-cycle text in place.
                                    switch (itemPrice.PeriodUnit)
                                    {
                                        case ChargebeePeriodUnitQL.DAY:
                                            if (itemPrice.Period.Equals(1)) { p_LabelCharged3.Text = "Daily"; }
                                            else { p_LabelCharged3.Text = string.Format("{0} Days", itemPrice.Period); }
                                            break;
                                        case ChargebeePeriodUnitQL.WEEK:
                                            if (itemPrice.Period.Equals(1)) { p_LabelCharged3.Text = "Weekly"; }
                                            else { p_LabelCharged3.Text = string.Format("{0} Weeks", itemPrice.Period); }
                                            break;
                                        case ChargebeePeriodUnitQL.MONTH:
                                            if (itemPrice.Period.Equals(1)) { p_LabelCharged3.Text = "Monthly"; }
                                            else { p_LabelCharged3.Text = string.Format("{0} Months", itemPrice.Period); }
                                            break;
                                        case ChargebeePeriodUnitQL.YEAR:
                                            if (itemPrice.Period.Equals(1)) { p_LabelCharged3.Text = "Yearly"; }
                                            else { p_LabelCharged3.Text = string.Format("{0} Years", itemPrice.Period); }
                                            break;
                                        default:
                                            break;
                                    }

                                    break;
                                }
                            }

                            // The status decides show and the renewal sentence. IN_TRIAL, ACTIVE
                            // and NON_RENEWING count as having a plan. FUTURE, PAUSED and
                            // CANCELLED don't set show, so the account ends up inactive below
                            // unless a usage flag was set.
                            switch (cbs.Status)
                            {
                                case ChargebeeSubscriptionStatusQL.IN_TRIAL:
                                    show = true;
                                    // The unlock pass only needs show, so it skips the label work.
                                    if (unlockFeatures) { break; }

                                    p_LabelAutoRenew.Add(new VirtualRichItem(Global.LabelColor, null, "Your free trial period ends on "));
                                    // The date is written as the full month name, two-digit day
                                    // and four-digit year. The next billing date comes first and
                                    // the period end is the fallback; if neither has a value, the
                                    // sentence stays without a date.
                                    if (cbs.NextBillingAt.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.NextBillingAt.Value.ToString("MMMM dd, yyyy"))); }
                                    else if (cbs.Period.Finish.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.Period.Finish.Value.ToString("MMMM dd, yyyy"))); }
                                    break;
                                case ChargebeeSubscriptionStatusQL.ACTIVE:
                                    show = true;
                                    if (unlockFeatures) { break; }

                                    p_LabelAutoRenew.Add(new VirtualRichItem(Global.LabelColor, null, "Your subscription automatically renews on "));
                                    if (cbs.NextBillingAt.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.NextBillingAt.Value.ToString("MMMM dd, yyyy"))); }
                                    else if (cbs.Period.Finish.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.Period.Finish.Value.ToString("MMMM dd, yyyy"))); }
                                    break;
                                case ChargebeeSubscriptionStatusQL.NON_RENEWING:
                                    show = true;
                                    if (unlockFeatures) { break; }

                                    p_LabelAutoRenew.Add(new VirtualRichItem(Global.LabelColor, null, "Your subscription will be cancelled on "));
                                    // For subscriptions that end rather than renew, the period end
                                    // comes first and the next billing date is only the fallback.
                                    if (cbs.Period.Finish.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.Period.Finish.Value.ToString("MMMM dd, yyyy"))); }
                                    else if (cbs.NextBillingAt.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.NextBillingAt.Value.ToString("MMMM dd, yyyy"))); }
                                    break;
                                case ChargebeeSubscriptionStatusQL.FUTURE:
                                case ChargebeeSubscriptionStatusQL.PAUSED:
                                case ChargebeeSubscriptionStatusQL.CANCELLED:
                                    if (unlockFeatures) { break; }

                                    p_LabelAutoRenew.Add(new VirtualRichItem(Global.LabelColor, null, "Your subscription was cancelled on "));
                                    if (cbs.Period.Finish.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.Period.Finish.Value.ToString("MMMM dd, yyyy"))); }
                                    else if (cbs.NextBillingAt.HasValue) { p_LabelAutoRenew.Add(new VirtualRichItem(Color.Black, null, cbs.NextBillingAt.Value.ToString("MMMM dd, yyyy"))); }
                                    break;
                                default:
                                    break;
                            }

                            break;
                        }
                    }

                    // With nothing active, the plan and price labels are reset to a free,
                    // individual look. The renewal text is replaced in both passes.
                    if (!show)
                    {
                        if (!unlockFeatures)
                        {
                            p_LabelUsers2.Text = "Individual";
                            p_LabelCharged2.Text = "$0.00";
                            p_LabelCharged3.Text = string.Empty;
                            p_LabelPlan2.Image = null;
                            p_LabelPlan3.Text = string.Empty;
                        }

                        p_LabelAutoRenew.Clear();
                        p_LabelAutoRenew.Add(new VirtualRichItem(Global.LabelColor, null, "Your subscription is inactive"));
                    }

                    if (!unlockFeatures)
                    {
                        // Payment details are refreshed only in the full pass. A card source reads
                        // the brand and last4 entries from its key/value map, matching keys and
                        // values case-insensitively. A PayPal source shows its logo plus the email
                        // or name entry, whichever the enumeration reaches last.
                        if (subscriptionDetails.Account.Customer.PrimaryPaymentSource != null)
                        {
                            if (subscriptionDetails.Account.Customer.PrimaryPaymentSource.Type.ToLower().Equals("card") && subscriptionDetails.Account.Customer.PrimaryPaymentSource.Card != null)
                            {
                                foreach (KeyValuePair<string, string> kp in subscriptionDetails.Account.Customer.PrimaryPaymentSource.Card)
                                {
                                    switch (kp.Key.ToLower())
                                    {
                                        case "brand":
                                            switch (kp.Value.ToLower())
                                            {
                                                // Several spellings of the same brand map to one
                                                // logo. An unrecognized brand leaves the previous
                                                // logo and name unchanged.
                                                case "amex":
                                                case "americanexpress":
                                                case "american express":
                                                case "american_express":
                                                    p_LabelPaymentMethod2.Image = Resources.Amex;
                                                    p_LabelPaymentMethod4.Text = "American Express";
                                                    break;
                                                case "discover":
                                                    p_LabelPaymentMethod2.Image = Resources.Discover;
                                                    p_LabelPaymentMethod4.Text = "Discover";
                                                    break;
                                                case "mastercard":
                                                    p_LabelPaymentMethod2.Image = Resources.Mastercard;
                                                    p_LabelPaymentMethod4.Text = "Mastercard";
                                                    break;
                                                case "visa":
                                                    p_LabelPaymentMethod2.Image = Resources.Visa;
                                                    p_LabelPaymentMethod4.Text = "Visa";
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        case "last4":
                                            // Only the last four digits are shown, after three
                                            // masked groups.
                                            p_LabelPaymentMethod3.Text = "**** **** **** " + kp.Value;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            else if (subscriptionDetails.Account.Customer.PrimaryPaymentSource.Paypal != null)
                            {
                                p_LabelPaymentMethod2.Image = Resources.PayPal;
                                p_LabelPaymentMethod4.Text = "PayPal";

                                foreach (KeyValuePair<string, string> kp in subscriptionDetails.Account.Customer.PrimaryPaymentSource.Paypal)
                                {
                                    switch (kp.Key.ToLower())
                                    {
                                        case "email":
                                            p_LabelPaymentMethod3.Text = kp.Value;
                                            break;
                                        case "name":
                                            p_LabelPaymentMethod3.Text = kp.Value;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing primary source shows a placeholder. A source that is
                            // neither a card with card data nor PayPal changes none of the payment
                            // labels.
                            p_LabelPaymentMethod2.Image = Resources.NoPaymentMethod;
                            p_LabelPaymentMethod3.Text = "No payment method added.";
                            p_LabelPaymentMethod4.Text = string.Empty;
                        }
                    }

                    // The plan image follows show, and the plan name is set again just below from
                    // the tier flags.
                    if (show) { p_LabelPlan2.Image = Resources.SubscriptionVS; }
                    else
                    {
                        p_LabelPlan2.Image = null;
                        p_LabelPlan3.Text = string.Empty;
                    }

                    // With add-ons, the link is shown and the two settings buttons share the row
                    // at 184 pixels each, spanning x 26 to 210 and 210 to 394. Without add-ons the
                    // buttons widen to 276 each and end at 578.
                    if (show2)
                    {
                        p_ButtonThreats.Tag = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(0);
                        p_LinkAddons.Visible = true;
                        p_ButtonAccountSettings.SetBounds(26, 96, 184, 30);
                        p_ButtonAppSettings.SetBounds(210, 96, 184, 30);
                    }
                    else
                    {
                        p_ButtonThreats.Tag = false;
                        p_LinkAddons.Visible = false;
                        p_ButtonAccountSettings.SetBounds(26, 96, 276, 30);
                        p_ButtonAppSettings.SetBounds(302, 96, 276, 30);
                    }

                    // Tier precedence is one, then plus, then atv. An account flagged for both One
                    // and VPN+ gets the One badge and plan name, and the unlimited check is shown
                    // only for the two higher tiers.
                    if (one)
                    {
                        p_LabelBadge.Image = Resources.Badge_One;
                        p_LabelPlan3.Text = "One";
                        p_CheckUnlimited.VisibleState = true;
                    }
                    else if (plus)
                    {
                        p_LabelBadge.Image = Resources.Badge_Plus;
                        p_LabelPlan3.Text = "VPN+";
                        p_CheckUnlimited.VisibleState = true;
                    }
                    else if (atv)
                    {
                        p_LabelBadge.Image = Resources.Badge_VPN;
                        p_LabelPlan3.Text = "VPN";
                        p_CheckUnlimited.VisibleState = false;
                    }
                    else
                    {
                        p_LabelBadge.Image = null;
                        p_LabelPlan3.Text = string.Empty;
                        p_CheckUnlimited.VisibleState = false;
                    }

                    // This first refresh runs without animation. A second call, made after the
                    // login panels are handled, passes the caller's animate value.
                    UpdateControls(p_VPNStatus.Connected, false, false, false);

                    // The antivirus menu needs both a higher tier and
                    // p_CategoryAntivirus.InstallOrUpgradeRequired equal to 0. Each Tag is given
                    // the same value as its Enabled.
                    p_ContextMenuVPN.Enabled = atv;
                    p_ContextMenuVPN.Tag = p_ContextMenuVPN.Enabled;
                    p_ContextMenuAntivirus.Enabled = (plus || one) && p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(0);
                    p_ContextMenuAntivirus.Tag = p_ContextMenuAntivirus.Enabled;
                    // The threats button's visibility follows this Tag, which holds whether
                    // InstallOrUpgradeRequired is 0. Its enabled state follows the
                    // AntivirusEnabled setting below instead.
                    p_ButtonThreats.Tag = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(0);
                    p_ButtonThreats.Visible = p_ButtonThreats.Tag.Equals(true);

                    p_MenuManualScan.Enabled = Settings.Default.AntivirusEnabled;
                    p_MenuAntivirusSettings.Enabled = Settings.Default.AntivirusEnabled;
                    p_ButtonThreats.Enabled = Settings.Default.AntivirusEnabled;
                    p_ButtonMenuAntivirus.Enabled = Settings.Default.AntivirusEnabled;

                    p_MenuMySubscription.Enabled = true;
                    p_MenuMySubscription.Tag = true;

                    p_MenuAccountSettings.Enabled = true;
                    p_MenuAccountSettings.Tag = true;

                    p_MenuAppSettings.Enabled = true;
                    p_MenuAppSettings.Tag = true;

                    // The add-ons menu and the webcam, microphone and real-time options all follow
                    // show2.
                    p_MenuAddons.Enabled = show2;
                    p_MenuAddons.Tag = show2;
                    p_MenuAddons.Visible = show2;

                    p_MenuLogOut.Enabled = true;
                    p_MenuLogOut.Tag = true;

                    p_ButtonAddons.Enabled = show2;
                    p_OptionWebcam.Enabled = show2;
                    p_ButtonWebcam.Enabled = show2;
                    p_OptionMicrophone.Enabled = show2;
                    p_ButtonMicrophone.Enabled = show2;
                    p_OptionRealTime.Enabled = show2;
                    p_ButtonRealTime.Enabled = show2;

                    // Both VPN+ and One unlock the VPN+ features. The second argument passes
                    // EnableAntivirus whether the One tier is present.
                    EnableVPNPlus((plus || one));
                    EnableAntivirus((plus || one), one);

                    // The derived flags are persisted here and read back at the end, where the VPN
                    // disconnect check uses AccountActive and VPNActive rather than the locals.
                    Settings.Default.AccountActive = show;
                    Settings.Default.VPNActive = atv;
                    Settings.Default.VPNPlus = plus;
                    Settings.Default.VSOne = one;
                    Settings.Default.AntivirusActive = plus || one;
                    SaveLocalSettings();
                }
                else
                {
                    // This branch handles a missing record. errors must be non-null here because
                    // its Count is read.
                    if (unlockFeatures) { Global.LogEvent(GetType(), string.Format("Failure locking/unlocking Features, errors: {0}", errors.Count)); }
                    else { Global.LogEvent(GetType(), string.Format("Failure getting Subscription details, errors: {0}", errors.Count)); }

                    bool unauthorized = false;
                    foreach (ServerError err in errors)
                    {
                        Global.LogEvent(GetType(), string.Format("Error status: {0}, Message: {1}", err.Status, err.Message));
                        // A single unauthorized error is enough to trigger logout, which ends the
                        // call before any retry or UI work.
                        if (err.Status.Equals(StatusCodes.Unauthorized_Request)) { unauthorized = true; }
                    }

                    if (unauthorized)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");
                        Logout();
                        return;
                    }

                    // A retry needs an empty error list and login data. A response with errors
                    // that aren't unauthorized, or a null loginData, skips this block and
                    // continues into the UI steps below with every flag still false.
                    if (errors.Count.Equals(0) && loginData != null)
                    {
                        if (tries < Settings.Default.MaximumTries)
                        {
                            // tries is bumped before the new request and passed on, so the count
                            // carries across calls. With MaximumTries 3 and WaitTime 2, arrivals
                            // with tries 0, 1 and 2 each wait 2000 ms and retry, and the fourth
                            // arrival, at tries 3, takes the failure branch.
                            tries++;

                            if (unlockFeatures) { Global.LogEvent(GetType(), string.Format("Failure locking/unlocking Features {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime)); }
                            else { Global.LogEvent(GetType(), string.Format("Failure retrieving Subscription details {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime)); }

                            if (Settings.Default.WaitTime > 0) { Global.Wait(Settings.Default.WaitTime * 1000); }

                            if (unlockFeatures) { UnlockFeatures(loginData, animate, tries); }
                            else { GetSubscriptionDetails(loginData, firstTime, animate, tries); }

                            return;
                        }
                        else
                        {
                            // After the limit, a synthetic Unknown_Failure is appended to the
                            // caller's list. It is shown only as a debug alert and signalled with
                            // the asterisk sound, and the UI is left as it is.
                            ServerError err;
                            if (unlockFeatures) { err = new ServerError(StatusCodes.Unknown_Failure, "Failure locking/unlocking Features (something went wrong)"); }
                            else { err = new ServerError(StatusCodes.Unknown_Failure, "Failure retrieving Subscription details (something went wrong)"); }
                            errors.Add(err);
                            if (p_DebugMode) { debug_Add_Settings_Alert(string.Format("{0}: {1}", err.Status, err.Message), AlertSeverity.High); }
                            SystemSounds.Asterisk.Play();

                            return;
                        }
                    }
                }

                // The full pass restores the landing page's logo and buttons, sizing the logo from
                // the Logo_Full resource, and hides both loading wheels.
                if (!unlockFeatures)
                {
                    p_LabelLogoLanding.SetBounds(40, 40, Resources.Logo_Full.Width, Resources.Logo_Full.Height);
                    p_LabelVPN.Visible = true;
                    p_LabelAntivirus.Visible = true;
                    p_LabelMonitoring.Visible = true;
                    p_ButtonLogin1.Visible = true;
                    p_ButtonSignUp.Visible = true;
                    p_WheelLanding.Visible = false;
                    p_WheelLogin.Visible = false;
                }

                // The control is enabled again in both passes.
                Enabled = true;

                if (!unlockFeatures)
                {
                    p_TextEmail.Visible = false;
                    p_TextPassword.Visible = false;

                    // The tray icon is used only if it exists and isn't disposed. The parent
                    // form's title copies its text, and p_IconFrame is reset to -1.
                    if (p_IconMain != null && !p_IconMain.IsDisposed)
                    {
                        UpdateIcons(Resources.TrayIcon_Yellow, Resources.Overlay_Yellow, null, "yellow", "RensaRix - Not connected", true, true);

                        Form parent = Parent as Form;
                        if (parent != null) { parent.Text = p_IconMain.Text; }

                        p_IconFrame = -1;
                    }

                    // The account, alerts, VPN and antivirus panels are put back in their default
                    // state before the stored alerts are loaded. The welcome and debug toasts
                    // below check p_Alerts after this load.
                    ShowAccountInfo(false, false, false, false);
                    ShowAlertsPanel(false, false, false, true);
                    ShowVPNSettings(false, false, false, false, false, false, false);
                    ShowAntivirusSettings(false, false, false, false);

                    LoadAlerts();

                    // firstTime picks a toast from Global.UpdateLevel: a welcome message when
                    // there are no alerts, an update notice built with Universal.LeftOf on the
                    // product version, or a debug notice when there are no alerts.
                    if (firstTime)
                    {
                        switch (Global.UpdateLevel)
                        {
                            case (int)UpdateLevel.None:
                                if (this.p_Alerts.Count.Equals(0)) { ToastNotification("Welcome!", "Say hello to the new RensaRix. " + Environment.NewLine + "Click here to learn how to enable your protection for the first time.", string.Empty, string.Empty, "https://support.example/support/solutions/articles/67000683157?tab=activating-vpn", AlertSeverity.Application); }
                                break;
                            case (int)UpdateLevel.Application:
                            case (int)UpdateLevel.Mandatory:
                                ToastNotification("Update Successful!", "RensaRix has been updated to version " + Universal.LeftOf(Application.ProductVersion, ".", Global.LogFile, true) + " successfully");
                                break;
                            case (int)UpdateLevel.Debug:
                                if (this.p_Alerts.Count.Equals(0)) { ToastNotification("Debug Mode", "For internal beta testing and debugging purposes only"); }
                                break;
                            default:
                                break;
                        }
                    }

                    // Profile labels are filled from loginData, so the full pass relies on it
                    // being non-null.
                    p_LabelName.Text = loginData.Name;
                    p_LabelEmail2.Text = loginData.Email;
                    p_LabelEmailAddress2.Text = loginData.Email;
                    p_LabelFirstName2.Text = loginData.FirstName;
                    p_LabelLastName2.Text = loginData.LastName;

                    Focus();
                    Invalidate();

                    // Switches to the main view: white and black frame colours, the landing panel
                    // hidden with the caller's animate value, a light background, and rebuilt
                    // categories.
                    UpdateFrame(Color.White, Color.White, Color.Black, Color.Black);
                    p_PanelLanding.Hide(animate);
                    BackColor = Global.ControlColorLight;

                    UpdateCategories();
                }

                UpdateControls(p_VPNStatus.Connected, false, false, animate);

                // This stuff should only be called one time, when 'Logging In', not when unlocking features
                if (!unlockFeatures)
                {
                    // The VPN status is refreshed before the login panel is hidden.
                    UpdateVPNStatus(null, false, true);

                    p_PanelLogin.Hide(animate);
                }

                // A connected VPN is dropped when the saved account or VPN flag is false, or when
                // the account lacks VPN+ and state isn't 3. For example, plus false with state 2
                // disconnects even with an active VPN plan, while state 3 leaves it connected.
                if (p_VPNStatus.Connected)
                {
                    bool disconnectClausule = !plus && !state.Equals(3);
                    if ((!Settings.Default.AccountActive || !Settings.Default.VPNActive) || disconnectClausule)
                    {
                        ToggleVPN("", "", null, false, false, false); // disconnect
                    }
                }
                else
                {
                    // When the VPN is not connected, the full pass calls TimerTick(true, true)
                    // instead.
                    if (!unlockFeatures) { TimerTick(true, true); }
                }

                // Settings are reloaded last, after the flags were saved above.
                LoadAllSettings();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }
        }

        /// <summary>
        /// Sends the selected country and state to the backend and passes the reply to
        /// SaveCurrentLocationCompleted. tries defaults to 0 and is shared with the worker, so the
        /// value handed on shows how many retries were used.
        /// </summary>
        private void SaveCurrentLocation(int tries = 0)
        {
            Command response = null;
            string location = string.Empty;
            string subLocation = string.Empty;
            List<ServerError> errors = new List<ServerError>();
            ServiceResponse<StatusCodes, Tuple<string, string>> result = null;
            bool success = false;
            string country = string.Empty;
            string state = string.Empty;

            // Without a current location both values stay empty, and the request is still sent.
            if (p_CategoryPanel.CurrentLocation != null)
            {
                country = p_CategoryPanel.CurrentLocation.Country.CountryCode;
                state = p_CategoryPanel.CurrentLocation.Country.State;
            }

            // Newtonsoft serializes the tuple as an object with Item1 holding the country code and
            // Item2 the state.
            var payload = new Tuple<string, string>(country, state);

            try
            {
                // The loop runs on a pool thread and writes response, location, subLocation,
                // errors and tries. The UI thread reads them only after the task has ended.
                Task c2s = Task.Run(new Action(() =>
                {
                    while (true)
                    {
                        // Result blocks the worker until the command completes. Response1 counts
                        // as success, and any other response ID as failure.
                        response = p_Communicator.SendCommand(CommandIDs.SaveCurrentLocation, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(payload)).Result;

                        if (response != null)
                        {
                            success = response.ResponseID.Equals(ResponseIDs.Response1);
                            // The reply's Info is deserialized on both success and failure,
                            // because the failure branch reads its Status and Errors.
                            result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, Tuple<string, string>>>(response.Info);

                            if (success)
                            {
                                // An empty country in the reply is reported as "Fastest" with no
                                // sub-location. A non-empty country carries an optional state.
                                if (!string.IsNullOrEmpty(result.Data.Item1))
                                {
                                    location = result.Data.Item1;

                                    if (!string.IsNullOrEmpty(result.Data.Item2)) { subLocation = result.Data.Item2; }
                                }
                                else { location = "Fastest"; }

                                return;
                            }
                            else
                            {
                                // Results are cleared before deciding, so a retry or final failure
                                // doesn't leave a partial location behind.
                                response = null;
                                location = string.Empty;
                                subLocation = string.Empty;
                                // Bad_Bearer_Token is never retried. Other failures retry until
                                // tries reaches MaximumTries, waiting WaitTime seconds between
                                // attempts when that setting is positive.
                                if (tries < Settings.Default.MaximumTries && result.Status != StatusCodes.Bad_Bearer_Token)
                                {
                                    tries++;

                                    Global.LogEvent(GetType(), string.Format("Failure saving current location: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));

                                    if (Settings.Default.WaitTime > 0) { Global.Wait(Settings.Default.WaitTime * 1000); }
                                }
                                else
                                {
                                    // The server's error list replaces the local one and is what
                                    // reaches the completion callback.
                                    errors = result.Errors;

                                    if (p_DebugMode) { foreach (ServerError err in errors) { debug_Add_Settings_Alert(string.Format("{0}: {1}", err.Status, err.Message), AlertSeverity.High); } }
                                    SystemSounds.Asterisk.Play();

                                    return;
                                }
                            }
                        }
                        else
                        {
                            // A null response retries on the same budget. Once the budget is
                            // spent, a Null_Response error is added and break leaves the loop,
                            // where the other exits use return.
                            if (tries < Settings.Default.MaximumTries)
                            {
                                tries++;

                                Global.LogEvent(GetType(), string.Format("SaveCurrentLocation response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));

                                if (Settings.Default.WaitTime > 0) { Global.Wait(Settings.Default.WaitTime * 1000); }
                            }
                            else
                            {
                                errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("SaveCurrentLocation response is NULL, exceeded maximum tries ({0})", Settings.Default.MaximumTries)));
                                break;
                            }
                        }
                    }
                }));

                // Application.DoEvents keeps the window processing messages while this method
                // waits for the worker, so the completion call below still runs on the UI thread.
                // An exception inside the task also completes it, ends this loop and is not
                // rethrown into the catch here.
                while (!c2s.IsCompleted) { Application.DoEvents(); }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }

            // Runs whether the request succeeded, failed or threw, with empty location strings in
            // every case except success.
            SaveCurrentLocationCompleted(location, subLocation, errors, tries);
        }
        #endregion
        #endregion
    }
}
