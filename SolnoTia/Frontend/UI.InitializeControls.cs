/*
 * Applies typefaces and menu images to the UI control and its children, but only once the shared
 * Global state reports that it is ready. InitializeControls checks Global.IsInitialized first. It
 * then builds a new Font for the control itself, for its labels, inputs, buttons, links, check
 * boxes, option controls and menu items, and for the nested panels and dialogs. Last, it hands
 * each menu and a resource bitmap to one of three Global image helpers. Every Font uses pixel
 * units and one shared character-set byte. A single try block spans all of this, so a failure is
 * logged and the remaining steps are skipped.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Xml.Serialization;
using SolnoTia.Backend;
using SolnoTia.Properties;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Timers;

namespace SolnoTia.Frontend
{
	public partial class UI : VirtualUserControl
	{
		/// <summary>
		/// Reads the typeface objects Global.InterBold, InterExtraBold, InterBlack, InterLight and
		/// InterExtraLight, so it has to run after Global has set them up; the IsInitialized check
		/// stops it from reading them earlier. Nothing is returned and no exception leaves the
		/// method. After a failure, each control keeps whatever font or image it held when the
		/// throwing line ran. Each call builds a fresh set of Font objects and assigns them,
		/// replacing what every listed control held before.
		/// </summary>
		private void InitializeControls()
		{
			// One try covers every step below, fonts first and images last. If any Font
			// constructor, UpdateFonts call or image helper throws, the rest of the list is
			// abandoned. Controls earlier in the order already carry their new font; later ones
			// keep the fonts they had before the call; and no menu gets its image.
			try
			{
				// Guards every read of the Global typefaces. When the flag is not true, the else
				// branch only writes a log entry through Global.LogEvent, and every control is
				// left exactly as it was.
				if (Global.IsInitialized == true)
				{
					// With GraphicsUnit.Pixel each size below is an em height in device pixels
					// rather than in points. For example, 16F gives a 16-pixel em, which at 96 DPI
					// equals 16 × 72 / 96 = 12 points. A point size would instead be converted to
					// more pixels on a higher-DPI display.
					GraphicsUnit l_GraphicsUnit = GraphicsUnit.Pixel;
					// Only the control's own Font uses this variable; every other size in the
					// method is written inline as a float literal, so changing l_Size moves
					// nothing else.
					float l_Size;
					// Passed as the gdiCharSet argument of every Font built in this method, so
					// changing it here changes the character-set byte for all of them at once.
					Byte l_GDICharSet = 0;

					// Fonts -

					l_Size = 13;
					// Sets the UI control's own Font to 13-pixel bold. In Windows Forms, a child
					// control that has never had its Font set uses its parent's font as an ambient
					// value, so such children pick up this one. The controls assigned explicitly
					// below keep their own fonts even if this line changes.
					this.Font = new Font(Global.InterBold, l_Size, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// These three labels are the only controls in the method built on
					// Global.InterLight, all at 15 pixels bold; changing the family here affects
					// nothing else.
					p_LabelVPN.Font = new Font(Global.InterLight, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelAntivirus.Font = new Font(Global.InterLight, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelMonitoring.Font = new Font(Global.InterLight, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// Sets a size ladder that the later groups reuse: buttons at 16-pixel bold,
					// captions and links at 14-pixel regular, tips at 15-pixel regular, and the
					// text inputs at 18 pixels on Global.InterExtraBold. Typed text therefore
					// renders larger than its caption.
					p_ButtonLogin1.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonSignUp.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// p_LabelTitle1 and p_LabelTitle2 are the only two controls given
					// Global.InterBlack. At 30 pixels bold, this is the largest size set anywhere
					// in the method; the next largest is the 28-pixel font of p_2FADialog.
					p_LabelTitle1.Font = new Font(Global.InterBlack, 30F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelEmail.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TextEmail.Font = new Font(Global.InterExtraBold, 18F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TipEmail.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelPassword.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TextPassword.Font = new Font(Global.InterExtraBold, 18F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TipPassword.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// The check box and the link here follow the 14-pixel regular caption size
					// rather than the 16-pixel button size, although both can be clicked.
					p_CheckStaySignedIn.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkForgotPassword.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonLogin2.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelNoAccount.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkTryFree.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// This second group repeats the ladder set above. p_TextEmail1,
					// p_TextPassword1 and p_TextPassword2 take the same 18-pixel extra-bold input
					// font as p_TextEmail and p_TextPassword, and the continue and back buttons
					// take the 16-pixel bold button font.
					p_LabelReset.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelEmail1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TextEmail1.Font = new Font(Global.InterExtraBold, 18F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonContinue1.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonBack.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelTitle2.Font = new Font(Global.InterBlack, 30F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelRequest.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelPassword1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TextPassword1.Font = new Font(Global.InterExtraBold, 18F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// p_TipPassword1 differs from the other tip controls. It is 13-pixel bold on
					// Global.InterExtraBold, whereas p_TipEmail, p_TipPassword and the later tips
					// are 15-pixel regular on Global.InterBold.
					p_TipPassword1.Font = new Font(Global.InterExtraBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPassword2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_TextPassword2.Font = new Font(Global.InterExtraBold, 18F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// The two strength labels share size and style, but each gets its own Font
					// instance, as does every control in this method. Editing one line therefore
					// restyles only that one control.
					p_LabelStrength1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelStrength2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonContinue2.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonOverview.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// The two category labels are 13-pixel regular, the only regular-style text at
					// that size in the method. p_LabelName above the email label is 15-pixel bold.
					p_CategoryVPN.Font = new Font(Global.InterBold, 13F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CategoryAntivirus.Font = new Font(Global.InterBold, 13F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelName.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelEmail2.Font = new Font(Global.InterBold, 13F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkSubscription.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkSettings.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkAddons.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// The Font is assigned before UpdateFonts is called. If UpdateFonts reads this
					// panel's Font, it therefore sees the new 16-pixel bold value. The scan panel
					// and the dialogs further down use the opposite order.
					p_CategoryPanel.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_CategoryPanel.UpdateFonts();

					p_TipInfo.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// p_TextLocations is 16 pixels on the extra-bold family, two pixels smaller
					// than the 18-pixel inputs above. p_ButtonThreats and p_ButtonAlerts, at 11
					// pixels, are the smallest sizes set in the method.
					p_TextLocations.Font = new Font(Global.InterExtraBold, 16F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonThreats.Font = new Font(Global.InterBold, 11F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAlerts.Font = new Font(Global.InterBold, 11F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// Menu items such as p_MenuItemVPNSettings are given a Font just like ordinary
					// controls. They use 15-pixel regular, the same size as the tip text.
					p_TipVPN.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_MenuItemVPNSettings.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_MenuItemAdvancedVPNSettings.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonLocation.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// The Title and Desc labels here come in pairs that differ only in style:
					// titles are 14-pixel regular and descriptions 14-pixel bold. p_LabelIPDesc is
					// the exception at 18-pixel bold on Global.InterExtraBold, and p_LabelIPStatus
					// follows the title style.
					p_LabelIPTitle.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelIPDesc.Font = new Font(Global.InterExtraBold, 18F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelIPStatus.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelNetworkTitle.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelNetworkDesc.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelLocationTitle.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelLocationDesc.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelProviderTitle.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelProviderDesc.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelKillSwitchTitle.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelKillSwitchDesc.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// This antivirus tip and its four menu items follow the same 15-pixel regular
					// rule as the VPN tip and menu items above.
					p_TipAntivirus.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_MenuItemManualScan.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_MenuItemAntivirusSettings.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_MenuItemDetails.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_MenuItemComingSoon.Font = new Font(Global.InterBold, 15F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// p_LabelComingSoonMonitoring is the only control on Global.InterExtraLight,
					// at 24 pixels regular.
					p_LabelComingSoonMonitoring.Font = new Font(Global.InterExtraLight, 24F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// p_LabelNoConnection is 15-pixel bold; the only other 15-pixel bold fonts are
					// on the three category labels above and on the choice options further down.
					p_LabelNoConnection.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPlan1.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPlan3.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPlan4.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkReactivate.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// The Users and Charged label series step through 13-pixel bold, 16-pixel bold
					// and 14-pixel regular for the suffixes 1, 2 and 3. The Plan and PaymentMethod
					// series depart from that pattern: p_LabelPlan3 and p_LabelPaymentMethod3 are
					// 14-pixel bold, and p_LabelPaymentMethod4 returns to 13-pixel bold.
					p_LabelUsers1.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelUsers2.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelUsers3.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelCharged1.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelCharged2.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelCharged3.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelAccess.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// All five check boxes in this block take the 14-pixel regular caption font,
					// as do the four further down.
					p_CheckRiskFree.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckSupport.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckDashboard.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckFullAccess.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckUnlimited.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelPaymentMethod1.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPaymentMethod2.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPaymentMethod3.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelPaymentMethod4.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelAutoRenew.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelCancel1.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelCancel2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkCancel.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// The section buttons are 13-pixel bold. So are p_ButtonVPNSettings,
					// p_ButtonAdvancedVPNSettings, p_ButtonManualScan, p_ButtonAntivirusSettings
					// and p_ButtonUpgrade below, so changing this size consistently means editing
					// each of those lines.
					p_ButtonAccountSettings.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAppSettings.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAddons.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelSettingsTitle.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelSettingsDescription.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// Every button in this method whose name ends in Info is 16-pixel bold, from
					// this one down to p_ButtonExclusionsInfo.
					p_ButtonAccountSettingsInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LinkUpgrade.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelPersonal.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// The numbered label pairs for email, first name and last name use the same
					// 14-pixel regular font on both members of each pair, unlike the Title and
					// Desc pairs above, which differ in style.
					p_LabelEmailAddress1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelEmailAddress2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelFirstName1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelFirstName2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelLastName1.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelLastName2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelUserFeedback1.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelUserFeedback2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// Action buttons inside the settings panes, such as this one, p_ButtonUpdate,
					// p_ButtonIgnore and the add and remove buttons, are 14-pixel bold. That is
					// smaller than the 16-pixel buttons used elsewhere.
					p_ButtonSendFeedback.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// Each option control receives two fonts: Font at 16-pixel bold and
					// DescriptionFont at 14-pixel regular. DescriptionFont is set only on the
					// p_Option controls in this method. The button that follows each option, here
					// p_ButtonOpenOnStartup, is given the same 16-pixel bold value as the option's
					// Font.
					p_OptionOpenOnStartup.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionOpenOnStartup.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonOpenOnStartup.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionHotKeys.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionHotKeys.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonHotKeys.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionShowInfoTips.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionShowInfoTips.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonShowInfoTips.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// Same option-and-button pattern: 16-pixel bold Font, 14-pixel regular
					// DescriptionFont, and a 16-pixel bold button.
					p_OptionHideToTray.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionHideToTray.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonHideToTray.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// The version label pair follows the heading and detail split used by the
					// feedback labels above: 16-pixel bold, then 14-pixel regular.
					p_LabelAppVersion1.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelAppVersion2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonUpdate.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_LabelLogout.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// The webcam, microphone and real-time options repeat the option pattern, each
					// followed by a button at the option's 16-pixel bold size.
					p_OptionWebcam.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionWebcam.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonWebcam.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionMicrophone.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionMicrophone.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonMicrophone.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionRealTime.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionRealTime.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonRealTime.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_CheckEmptyRecycleBin.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckCloseWebBrowser.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckCleanTempFiles.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_CheckClearBrowsingData.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LabelIgnore.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// p_TextIgnore, like p_TextLocations, is a text input at 16 pixels on the
					// extra-bold family, rather than the 18 pixels used by the email and password
					// inputs.
					p_TextIgnore.Font = new Font(Global.InterExtraBold, 16F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonIgnore.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_ButtonVPNSettings.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAdvancedVPNSettings.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// The split tunneling, IPv6 protection and auto-connect options keep the
					// 16-pixel option pattern. p_ButtonAutoConnectInfo follows the Info-button
					// rule rather than pairing with a plain button.
					p_OptionSplitTunneling.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionSplitTunneling.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonSplitTunneling.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_OptionIPv6Protection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionIPv6Protection.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonIPv6Protection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_OptionAutoConnect.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionAutoConnect.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAutoConnectInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// These four choice options use a 15-pixel bold Font instead of 16, while
					// keeping the 14-pixel regular DescriptionFont. p_OptionAds through
					// p_OptionDisabled below follow the same 15-pixel rule.
					p_OptionOff.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionOff.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionWiFi.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionWiFi.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionUntrusted.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionUntrusted.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionAlways.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionAlways.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// The trusted networks label and its add link use the 14-pixel regular caption
					// font.
					p_LabelTrustedNetworks.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkAddNetwork.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// p_OptionVPNPlus keeps the 16-pixel option pattern. Next to it,
					// p_ButtonUpgrade uses the 13-pixel section-button size rather than the 16
					// given to the buttons that follow other options.
					p_OptionVPNPlus.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionVPNPlus.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonUpgrade.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonVPNPlusInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_OptionAds.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionAds.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionMalware.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionMalware.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionEverything.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionEverything.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionDisabled.Font = new Font(Global.InterBold, 15F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionDisabled.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					// The state selection, kill switch and app guard options return to a 16-pixel
					// bold Font after the four 15-pixel choices above.
					p_OptionStateSelection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionStateSelection.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonStateSelection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionKillSwitch.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionKillSwitch.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonKillSwitch.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionAppGuard.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionAppGuard.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAppGuardInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// The two list controls in the method, p_ListAppGuard and p_ListExclusions,
					// are 14-pixel regular, and their add and remove buttons are 14-pixel bold.
					p_ListAppGuard.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAddApp.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonRemoveApp.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_OptionRegenerateKey.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionRegenerateKey.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonRegenerateKeyInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// p_LabelKeyGenerated1, at 18-pixel bold on Global.InterBold, and the two
					// 17-pixel buttons p_ButtonRegenerateKey2 and p_ButtonSavePort use sizes that
					// appear nowhere else in the method.
					p_LabelKeyGenerated1.Font = new Font(Global.InterBold, 18F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LabelKeyGenerated2.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_LinkCopyKey.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonRegenerateKey2.Font = new Font(Global.InterBold, 17F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonVerifyKey.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_OptionDefaultPort.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionDefaultPort.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonDefaultPortInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// The port combo box is 14-pixel bold, the same font as the action buttons
					// rather than the regular style of the lists.
					p_ComboDefaultPort.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonSavePort.Font = new Font(Global.InterBold, 17F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					p_ButtonManualScan.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAntivirusSettings.Font = new Font(Global.InterBold, 13F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonManualScanInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					// The four scan options follow the option pattern without a button after each
					// one; the two protection options after them do have buttons.
					p_OptionScanFile.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanFile.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanFolder.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanFolder.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanFileSystem.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanFileSystem.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanCriticalAreas.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionScanCriticalAreas.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionCloudProtection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionCloudProtection.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonCloudProtection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionContinuousProtection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionContinuousProtection.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonContinuousProtection.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// The tier option and its three levels all use the 16-pixel option pattern,
					// unlike the four 15-pixel choice groups above.
					p_OptionProtectionTier.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionProtectionTier.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonProtectionTierInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionLight.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionLight.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionBalanced.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionBalanced.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_OptionFull.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionFull.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);

					// The exclusions group mirrors the app guard group: an option with 16-pixel
					// fonts, an Info button, a 14-pixel regular list, and 14-pixel bold add and
					// remove buttons.
					p_OptionExclusions.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_OptionExclusions.DescriptionFont = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonExclusionsInfo.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ListExclusions.Font = new Font(Global.InterBold, 14F, FontStyle.Regular, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAddFile.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonAddFolder.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ButtonRemoveFileFolder.Font = new Font(Global.InterBold, 14F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// UpdateFonts runs here before this panel's Font is replaced, the reverse of
					// p_CategoryPanel. If UpdateFonts reads the panel's Font, it sees the value
					// the panel held before this call rather than the 20-pixel extra-bold one, so
					// swapping these two lines may change the result.
					p_PanelScan.UpdateFonts();
					p_PanelScan.Font = new Font(Global.InterExtraBold, 20F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// Each dialog repeats the same UpdateFonts-then-Font order, all bold on
					// Global.InterBold. The sizes are 28 pixels for p_2FADialog, 20 for
					// p_AntivirusDialog, and 16 for the login, main, feedback, expired and IP
					// dialogs.
					p_2FADialog.UpdateFonts();
					p_2FADialog.Font = new Font(Global.InterBold, 28F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_LoginDialog.UpdateFonts();
					p_LoginDialog.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_MainDialog.UpdateFonts();
					p_MainDialog.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_AntivirusDialog.UpdateFonts();
					p_AntivirusDialog.Font = new Font(Global.InterBold, 20F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_FeedbackDialog.UpdateFonts();
					p_FeedbackDialog.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_ExpiredDialog.UpdateFonts();
					p_ExpiredDialog.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);
					p_IPDialog.UpdateFonts();
					p_IPDialog.Font = new Font(Global.InterBold, 16F, FontStyle.Bold, l_GraphicsUnit, l_GDICharSet);

					// Images -

					Global.SetMenuImage(p_MenuDebug, Resources.MenuAntivirus);

					// Images are attached only after every font has been set, so any earlier
					// exception leaves all menus without them. The three helpers are used as
					// follows: SetMenuImage for the two context menus and the account-level items,
					// SetVPNImage for p_MenuVPNSettings, p_MenuAdvancedVPNSettings and
					// p_MenuChooseLocation, and SetAntivirusImage for the two antivirus items.
					// Which helper a menu goes through is decided only by these lines.
					Global.SetMenuImage(p_ContextMenuVPN, Resources.MenuVPN);
					// Resources.MenuAppSettings is passed three times in this block: here, to
					// p_MenuAntivirusSettings and to p_MenuAppSettings.
					Global.SetVPNImage(p_MenuVPNSettings, Resources.MenuAppSettings);
					Global.SetVPNImage(p_MenuAdvancedVPNSettings, Resources.MenuAdvanced);
					Global.SetVPNImage(p_MenuChooseLocation, Resources.MenuLocation);
					
					// Resources.MenuAntivirus also goes to three menus: p_MenuDebug above, this
					// context menu and p_MenuManualScan.
					Global.SetMenuImage(p_ContextMenuAntivirus, Resources.MenuAntivirus);
					Global.SetAntivirusImage(p_MenuManualScan, Resources.MenuAntivirus);
					Global.SetAntivirusImage(p_MenuAntivirusSettings, Resources.MenuAppSettings);

					// The six account and application menus are all passed through SetMenuImage,
					// each with its own resource bitmap.
					Global.SetMenuImage(p_MenuMySubscription, Resources.MenuSubscription);
					Global.SetMenuImage(p_MenuAccountSettings, Resources.MenuAccountSettings);
					Global.SetMenuImage(p_MenuAppSettings, Resources.MenuAppSettings);
					Global.SetMenuImage(p_MenuAddons, Resources.MenuAddons);
					Global.SetMenuImage(p_MenuLogOut, Resources.MenuLogOut);
					// This is the last step inside the guarded block, so reaching it means every
					// font and every image call above completed without throwing.
					Global.SetMenuImage(p_MenuExit, Resources.MenuExit);
				}
				else
					Global.LogEvent(this.GetType(), "Global/static members not initialized");
			}
			catch (Exception ex)
			{
				// The exception is logged with the method name and the control's type and then
				// swallowed. The caller carries on with whatever styling was applied before the
				// failure, and the log entry is the only sign that it happened.
				Global.LogEvent(this.GetType(), ex, methodName: "InitializeControls");
			}
		}
	}
}
