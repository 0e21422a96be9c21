/*
 * Event handlers for the landing panel's login, reset-password and new-password forms, the power
 * button's loader animation, and the category panel with its location search, threat and alert
 * lists. Forms are switched by flipping the Visible flag of whole groups of controls, and input is
 * checked on each change to enable or disable the login and continue buttons. Hover tips follow a
 * shared pattern: MouseMove tests the control's Bounds and calls the matching MouseEnter or
 * MouseLeave handler, which sets the tip's text and size and shows or hides it. Most handlers wrap
 * their body in try/catch and pass any exception to Global.LogEvent, so a failure is logged
 * instead of reaching the message loop. The power button, subscription, settings, add-ons,
 * threats, alerts and dismiss-all handlers first call BusyOrWaiting and return early when it is
 * true.
 */
#region

using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;

using SolnoTia.Backend;
using SolnoTia.Properties;
#endregion

namespace SolnoTia.Frontend
{
	/// <summary>
	/// <para>Represents the application UI.</para>
	/// </summary>
	public partial class UI : VirtualUserControl
	{
		#region Methods - Private

		/// <summary>
		/// Handles keys typed into the login password box. A space is swallowed and shows a "No
		/// spaces allowed" tip with a beep, Enter submits through Login, and any other key only
		/// repaints.
		/// </summary>
		private void p_TextPassword_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar.Equals(' '))
				{
					// Handled keeps the space out of the text, so TextChanged is not raised for it
					// and the tip stays up.
					e.Handled = true;
					p_TipPassword.Text = "No spaces allowed";
					// The tip width scales with the control: at a Width of 700 it is 700 / 7 + 10
					// = 110 pixels, 20 wider than the show-password tip (700 / 7 - 10 = 90).
					p_TipPassword.Size = new Size((Width / 7) + 10, p_TipPassword.Size.Height);
					if (!p_TipPassword.Visible)
					{
						p_TipPassword.Visible = true;
						// Only one of the two login tips is visible at a time, so showing the
						// password tip hides the email tip.
						p_TipEmail.Visible = false;
					}
					Invalidate();
					SystemSounds.Beep.Play();
				}
				else if (e.KeyChar.Equals('\r'))
				{
					// Enter is marked handled before Login runs, so the key is not processed
					// further by the text box.
					e.Handled = true;
					Login();
				}
				else
				{
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextPassword_LostFocus(object sender, EventArgs e)
		{
			try { Invalidate(); }
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// Leaving the password box always hands focus to the email box.
		/// </summary>
		private void p_TextPassword_Leave(object sender, EventArgs e)
		{
			try { p_TextEmail.Focus(); }
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextPassword_MouseEnter(object sender, EventArgs e)
		{
		}

		private void p_TextPassword_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Any edit hides a tip left open, such as the no-spaces warning.
				p_TipPassword.Visible = false;
				// Login is enabled only when the email passes Global.IsValidEmail and the password
				// holds at least one non-whitespace character. Both fields are read on each
				// password change, so typing a password after a valid email enables the button at
				// once.
				p_ButtonLogin2.Enabled = Global.IsValidEmail(p_TextEmail.Text) && !string.IsNullOrWhiteSpace(p_TextPassword.Text);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// PasswordChar '\0' shows the plain text and '•' masks it. The tip text is set to what the
		/// next click will do, then hidden, and focus returns to the password box.
		/// </summary>
		private void p_CheckShowPassword_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (p_CheckShowPassword.Checked)
				{
					p_TextPassword.PasswordChar = '\0';
					p_TipPassword.Text = "Hide password";
				}
				else
				{
					p_TextPassword.PasswordChar = '•';
					p_TipPassword.Text = "Show password";
				}
				p_TipPassword.Visible = false;
				p_TextPassword.Focus();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_CheckShowPassword_MouseEnter(object sender, EventArgs e)
		{
			try
			{
				if (p_CheckShowPassword.Checked)
				{
					p_TipPassword.Text = "Hide password";
				}
				else
				{
					p_TipPassword.Text = "Show password";
				}
				// Example: a Width of 700 gives 700 / 7 - 10 = 90 pixels; the height is kept.
				p_TipPassword.Size = new Size((Width / 7) - 10, p_TipPassword.Size.Height);
				if (!p_TipPassword.Visible)
				{
					p_TipPassword.Visible = true;
					p_TipEmail.Visible = false;
				}
				Invalidate();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_CheckShowPassword_MouseLeave(object sender, EventArgs e)
		{
			try
			{
				if (p_TipPassword.Visible)
				{
					p_TipPassword.Visible = false;
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// Every mouse move is routed to the enter or leave handler by testing the point against
		/// the checkbox's Bounds, so while inside, the tip text and size are set again on each
		/// move.
		/// </summary>
		private void p_CheckShowPassword_MouseMove(object sender, MouseEventArgs e)
		{
			if (p_CheckShowPassword.Bounds.Contains(e.Location))
			{
				p_CheckShowPassword_MouseEnter(sender, e);
			}
			else
			{
				p_CheckShowPassword_MouseLeave(sender, e);
			}
		}

		private void p_CheckStaySignedIn_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// The new value is written to application settings and SaveLocalSettings is called
				// right away, on every toggle.
				Settings.Default.StaySignedIn = p_CheckStaySignedIn.Checked;
				SaveLocalSettings();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// Switches the landing panel from the login form to the reset-password form by hiding the
		/// login controls and showing the reset controls; p_ButtonBack_MouseClick reverses this.
		/// </summary>
		private void p_LinkForgotPassword_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				p_LabelTitle1.Text = "Reset password";
				p_LabelTitle1.Visible = true;

				p_LabelEmail.Visible = false;
				p_TextEmail.Visible = false;
				p_LabelPassword.Visible = false;
				p_TextPassword.Visible = false;
				p_CheckShowPassword.Visible = false;
				p_LinkForgotPassword.Visible = false;
				p_ButtonLogin2.Visible = false;
				p_LabelNoAccount.Visible = false;
				p_LinkTryFree.Visible = false;

				p_LabelReset.Visible = true;
				p_LabelEmail1.Visible = true;
				p_TextEmail1.Visible = true;
				p_ButtonContinue1.Visible = true;
				p_ButtonBack.Visible = true;

				// The email already typed is carried over, and Select with length 0 places the
				// caret after its last character so typing continues at the end.
				p_TextEmail1.Text = p_TextEmail.Text;

				p_TextEmail1.Select(p_TextEmail1.Text.Length, 0);
				p_TextEmail1.Focus();
				Invalidate();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// The Enter, GotFocus and LostFocus handlers of the new-password boxes only repaint, so
		/// the control redraws when focus changes.
		/// </summary>
		private void PasswordEnter(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void PasswordGotFocus(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void PasswordKeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// Enter is swallowed without submitting; in this form only p_ButtonContinue2 moves
				// on.
				if (e.KeyChar.Equals('\r'))
				{
					e.Handled = true;
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void PasswordLostFocus(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void PasswordMouseEnter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// On each change, Continue is enabled only when both new-password boxes hold
		/// non-whitespace text and match exactly by case-sensitive Equals. A strength score from 0
		/// to 4 is then computed from the first box alone.
		/// </summary>
		private void PasswordTextChanged(object sender, EventArgs e)
		{
			try
			{
				int score = 0;
				p_TipPassword1.Visible = false;

				p_ButtonContinue2.Enabled = !string.IsNullOrWhiteSpace(p_TextPassword1.Text) && !string.IsNullOrWhiteSpace(p_TextPassword2.Text) && p_TextPassword1.Text.Equals(p_TextPassword2.Text);

				// One point for any text, one for 6 or more characters, one for mixing digits with
				// letters, and one for mixing upper and lower case. Example: "abc123" scores 1 + 1
				// + 1 = 3 (no upper case), shown as Medium with three bars; "Abc123" scores 4,
				// High.
				if (p_TextPassword1.Text.Length >= 1)
				{
					score++;
				}
				if (p_TextPassword1.Text.Length >= 6)
				{
					score++;
				}
				if (p_TextPassword1.Text.Any(char.IsDigit) && p_TextPassword1.Text.Any(char.IsLetter))
				{
					score++;
				}
				if (p_TextPassword1.Text.Any(char.IsUpper) && p_TextPassword1.Text.Any(char.IsLower))
				{
					score++;
				}

				// The score picks the label text, its colour and how many of the four level bars
				// are filled. Scores 2 and 3 share the Medium text and colour and differ only in
				// bar count; 0 happens only for an empty box and clears the label and all bars.
				switch (score)
				{
					case 0:
					{
						p_LabelStrength2.ForeColor = Global.LabelColor;
						p_LabelStrength2.Text = string.Empty;
						p_LabelLevel1.BackColor = Global.ControlColorLight;
						p_LabelLevel2.BackColor = Global.ControlColorLight;
						p_LabelLevel3.BackColor = Global.ControlColorLight;
						p_LabelLevel4.BackColor = Global.ControlColorLight;
						break;
					}
					case 1:
					{
						p_LabelStrength2.ForeColor = Global.LogoColor_Red;
						p_LabelStrength2.Text = "Low";
						p_LabelLevel1.BackColor = Global.LogoColor_Red;
						p_LabelLevel2.BackColor = Global.ControlColorLight;
						p_LabelLevel3.BackColor = Global.ControlColorLight;
						p_LabelLevel4.BackColor = Global.ControlColorLight;
						break;
					}
					case 2:
					{
						p_LabelStrength2.ForeColor = Global.LogoColor_Yellow;
						p_LabelStrength2.Text = "Medium";
						p_LabelLevel1.BackColor = Global.LogoColor_Yellow;
						p_LabelLevel2.BackColor = Global.LogoColor_Yellow;
						p_LabelLevel3.BackColor = Global.ControlColorLight;
						p_LabelLevel4.BackColor = Global.ControlColorLight;
						break;
					}
					case 3:
					{
						p_LabelStrength2.ForeColor = Global.LogoColor_Yellow;
						p_LabelStrength2.Text = "Medium";
						p_LabelLevel1.BackColor = Global.LogoColor_Yellow;
						p_LabelLevel2.BackColor = Global.LogoColor_Yellow;
						p_LabelLevel3.BackColor = Global.LogoColor_Yellow;
						p_LabelLevel4.BackColor = Global.ControlColorLight;
						break;
					}
					case 4:
					{
						p_LabelStrength2.ForeColor = Global.LogoColor_Green;
						p_LabelStrength2.Text = "High";
						p_LabelLevel1.BackColor = Global.LogoColor_Green;
						p_LabelLevel2.BackColor = Global.LogoColor_Green;
						p_LabelLevel3.BackColor = Global.LogoColor_Green;
						p_LabelLevel4.BackColor = Global.LogoColor_Green;
						break;
					}
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// Masking applies to both new-password boxes together, and focus returns to the first.
		/// </summary>
		private void p_CheckShowPassword1_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (p_CheckShowPassword1.Checked)
				{
					p_TextPassword1.PasswordChar = '\0';
					p_TextPassword2.PasswordChar = '\0';
					p_TipPassword1.Text = "Hide password";
				}
				else
				{
					p_TextPassword1.PasswordChar = '•';
					p_TextPassword2.PasswordChar = '•';
					p_TipPassword1.Text = "Show password";
				}
				p_TipPassword1.Visible = false;
				p_TextPassword1.Focus();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_CheckShowPassword1_MouseEnter(object sender, EventArgs e)
		{
			try
			{
				// The tip is rebuilt only while hidden, so repeated MouseMove calls during a hover
				// leave it as is. Unlike the login-form tip, it stays hidden when
				// Settings.Default.ShowInfoTips is false.
				if (!p_TipPassword1.Visible)
				{
					if (p_CheckShowPassword1.Checked)
					{
						p_TipPassword1.Text = "Hide password";
					}
					else
					{
						p_TipPassword1.Text = "Show password";
					}
					p_TipPassword1.Size = new Size((Width / 7) - 10, p_TipPassword1.Size.Height);
					p_TipPassword1.Visible = Settings.Default.ShowInfoTips;
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_CheckShowPassword1_MouseLeave(object sender, EventArgs e)
		{
			try
			{
				if (p_TipPassword1.Visible)
				{
					p_TipPassword1.Visible = false;
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_CheckShowPassword1_MouseMove(object sender, MouseEventArgs e)
		{
			if (p_CheckShowPassword1.Bounds.Contains(e.Location))
			{
				p_CheckShowPassword1_MouseEnter(sender, e);
			}
			else
			{
				p_CheckShowPassword1_MouseLeave(sender, e);
			}
		}

		/// <summary>
		/// Clicking Login follows the same path as pressing Enter in the password box.
		/// </summary>
		private void p_ButtonLogin2_MouseClick(object sender, MouseEventArgs e)
		{
			try { Login(); }
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_LinkTryFree_MouseClick(object sender, MouseEventArgs e)
		{
			// Process.Start passes the web address to the shell's default handler; any failure to
			// launch it is logged.
			try { Process.Start("https://account.vpnstore.example/order"); }
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextEmail1_Enter(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void p_TextEmail1_GotFocus(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void p_TextEmail1_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar.Equals('\r'))
				{
					e.Handled = true;
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextEmail1_LostFocus(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void p_TextEmail1_MouseEnter(object sender, EventArgs e)
		{
		}

		private void p_TextEmail1_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Continue on the reset form depends only on the email passing
				// Global.IsValidEmail.
				p_ButtonContinue1.Enabled = Global.IsValidEmail(p_TextEmail1.Text);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonContinue1_MouseClick(object sender, MouseEventArgs e)
		{
			// No try/catch here, so an exception thrown synchronously by ForgotPassword is not
			// logged by this handler.
			ForgotPassword(p_TextEmail1.Text, true);
		}

		/// <summary>
		/// Restores the login form by hiding both the reset controls and the new-password controls,
		/// so it works from either form.
		/// </summary>
		private void p_ButtonBack_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				p_LabelTitle1.Text = "Login";
				p_LabelTitle1.Visible = true;

				p_LabelEmail.Visible = true;
				p_TextEmail.Visible = true;
				p_LabelPassword.Visible = true;
				p_TextPassword.Visible = true;
				p_CheckShowPassword.Visible = true;
				p_LinkForgotPassword.Visible = true;
				p_ButtonLogin2.Visible = true;
				p_LabelNoAccount.Visible = true;
				p_LinkTryFree.Visible = true;

				p_LabelReset.Visible = false;
				p_LabelEmail1.Visible = false;
				p_TextEmail1.Visible = false;
				p_ButtonContinue1.Visible = false;
				p_ButtonBack.Visible = false;

				p_LabelTitle2.Visible = false;
				p_LabelRequest.Visible = false;
				p_LabelPassword1.Visible = false;
				p_TextPassword1.Visible = false;
				p_CheckShowPassword1.Visible = false;
				p_LabelPassword2.Visible = false;
				p_TextPassword2.Visible = false;
				p_LabelStrength1.Visible = false;
				p_LabelStrength2.Visible = false;
				p_LabelLevel1.Visible = false;
				p_LabelLevel2.Visible = false;
				p_LabelLevel3.Visible = false;
				p_LabelLevel4.Visible = false;
				p_ButtonContinue2.Visible = false;

				// Focus goes to the password box when an email is already filled in, otherwise to
				// the email box.
				if (!string.IsNullOrEmpty(p_TextEmail.Text))
				{
					p_TextPassword.Focus();
				}
				else
				{
					p_TextEmail.Focus();
				}
				Invalidate();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// Replaces the new-password form with the confirmation title and p_ButtonOverview; only
		/// visibility and text change here.
		/// </summary>
		private void p_ButtonContinue2_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				p_LabelTitle1.Visible = false;
				p_ButtonBack.Visible = false;

				p_LabelTitle2.Text = "Password approved." + Environment.NewLine + "You're signed in!";
				p_LabelTitle2.Visible = true;
				p_LabelPassword1.Visible = false;
				p_TextPassword1.Visible = false;
				p_CheckShowPassword1.Visible = false;
				p_LabelPassword2.Visible = false;
				p_TextPassword2.Visible = false;
				p_LabelStrength1.Visible = false;
				p_LabelStrength2.Visible = false;
				p_LabelLevel1.Visible = false;
				p_LabelLevel2.Visible = false;
				p_LabelLevel3.Visible = false;
				p_LabelLevel4.Visible = false;
				p_ButtonContinue2.Visible = false;
				p_ButtonOverview.Visible = true;
				Invalidate();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonOverview_MouseClick(object sender, MouseEventArgs e)
		{
			try { p_PanelLanding.Hide(true); }
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_WheelLanding_NewFrame(object sender, EventArgs e)
		{
			// Icons are refreshed on each frame of the landing wheel only while it is visible.
			if (p_WheelLanding.Visible)
			{
				UpdateIcons();
			}
		}

		/// <summary>
		/// Drives the power button's "Loader" animation in segments. When a segment ends,
		/// TotalFrames tells which end frame was reached, and the next segment is picked from
		/// p_Loop and the saved and current VPN status. Any other animation name is ignored.
		/// </summary>
		private void p_ButtonActivate_AnimationEnded(object sender, EventArgs e)
		{
			try
			{
				if (p_ButtonActivate.AnimationName == "Loader")
				{
					switch (p_ButtonActivate.TotalFrames)
					{
						// Frame 18 ends the first segment: while p_Loop is set, frames 19–30 play
						// next; otherwise the button stops on frame 18 and the controls are
						// enabled.
						case 18:
						{
							if (p_Loop)
							{
								StartAnimation(19, 30, true);
							}
							else
							{
								p_ButtonActivate.Stop("Loader", "Power", 18, 18);
								EnableControls(true, true, false, false, false, false, true);

								// p_InitializationState is only raised here, never lowered;
								// reaching 3 lets p_ButtonActivate_MouseClick act.
								if (p_InitializationState < 3)
								{
									p_InitializationState = 3;
								}
							}
							break;
						}
						// After frame 30, the 31–79 segment starts, with p_Loop's value passed as
						// the last argument.
						case 30:
						{
							if (p_Loop)
							{
								StartAnimation(31, 79, true);
							}
							else
							{
								StartAnimation(31, 79, false);
							}
							break;
						}
						// From frame 79, the 31–79 segment repeats while p_Loop is set. Once it is
						// cleared, the closing segment is 126–171 when p_SavedStatus says
						// connected but p_VPNStatus does not, otherwise 80–125.
						case 79:
						{
							if (p_Loop)
							{
								StartAnimation(31, 79, true);
							}
							else
							{
								if (p_SavedStatus != null && p_SavedStatus.Connected && !p_VPNStatus.Connected)
								{
									StartAnimation(126, 171, false);
								}
								else
								{
									StartAnimation(80, 125, false);
								}
							}
							break;
						}
						// Either closing segment stops on its last frame, enables the controls and
						// raises p_InitializationState to at least 3.
						case 125:
						case 171:
						{
							p_ButtonActivate.Stop("Loader", "Power", p_ButtonActivate.TotalFrames, p_ButtonActivate.TotalFrames);
							EnableControls(true, true, false, false, false, false, true);

							if (p_InitializationState < 3)
							{
								p_InitializationState = 3;
							}
							break;
						}
					}
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonActivate_MouseClick(object sender, MouseEventArgs e)
		{
			// Clicks are ignored while busy or until the animation handler has raised
			// p_InitializationState to 3.
			if (BusyOrWaiting(true, true) || p_InitializationState < 3)
			{
				return;
			}
			// p_ButtonActivate.IsAnimating is passed on, so ToggleVPN learns whether the loader is
			// still running.
			ToggleVPN(string.Empty, string.Empty, null, false, p_ButtonActivate.IsAnimating, false, 0);
		}

		private void p_ButtonActivate_MouseMove(object sender, MouseEventArgs e)
		{
			// Only a fixed 396×300 region, starting 100 pixels from the top, is repainted on each
			// mouse move instead of the whole button.
			try { p_ButtonActivate.Invalidate(new Rectangle(0, 100, 396, 300)); }
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonActivate_NewFrame(object sender, EventArgs e)
		{
			UpdateIcons();
		}

		private void p_LinkSubscription_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (BusyOrWaiting(true, true))
				{
					return;
				}
				ShowMySubscription(false);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_LinkSettings_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (BusyOrWaiting(true, true))
				{
					return;
				}
				ShowSettings(false, true, false, false);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_LinkAddons_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (BusyOrWaiting(true, true))
				{
					return;
				}
				LoadAddons(false, 0);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_CategoryPanel_BeforeDraw(object sender, VirtualDrawEventArgs e)
		{
		}

		/// <summary>
		/// When the category panel's location changes, the search box returns to its placeholder,
		/// the panel is cleared and the location is saved.
		/// </summary>
		private void p_CategoryPanel_CurrentLocationChanged(object sender, EventArgs e)
		{
			try
			{
				// If the box held other text, setting the placeholder raises
				// p_TextLocations_TextChanged, which runs Filter and UpdateCategories before
				// ClearCategoryPanel.
				p_TextLocations.Text = "Search locations...";
				ClearCategoryPanel();
				SaveCurrentLocation(0);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// Returns false to block wheel scrolling while busy and true otherwise, including after a
		/// logged exception.
		/// </summary>
		private bool p_CategoryPanel_BeforeMouseWheel(object sender, EventArgs e)
		{
			try
			{
				if (BusyOrWaiting(true, true))
				{
					return false;
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
			return true;
		}

		private void p_CategoryPanel_MouseWheel(object sender, MouseEventArgs e)
		{
		}

		private void p_CategoryPanel_Scroll(object sender, ScrollEventArgs e)
		{
		}

		private void p_TextLocations_GotFocus(object sender, EventArgs e)
		{
			try
			{
				// Any text starting with "Search" is treated as the placeholder and cleared on
				// focus; p_TextLocations_LostFocus puts the placeholder back when the box is left
				// blank.
				if (p_TextLocations.Text.StartsWith("Search"))
				{
					p_TextLocations.Text = string.Empty;
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextLocations_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// Enter and Tab are marked handled so they are not processed further by the search
				// box.
				if (e.KeyChar.Equals('\r') || e.KeyChar.Equals('\t'))
				{
					e.Handled = true;
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextLocations_LostFocus(object sender, EventArgs e)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(p_TextLocations.Text))
				{
					p_TextLocations.Text = "Search locations...";
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_TextLocations_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Every text change re-filters the category panel, including when the placeholder
				// is set or cleared.
				p_CategoryPanel.Filter(p_TextLocations.Text);
				UpdateCategories();
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		/// <summary>
		/// async void handler: the try still catches exceptions thrown after the awaited dialog
		/// returns. Panel text starting with "Terminated" selects the threat list, otherwise
		/// alerts; the count in the prompt comes from that list.
		/// </summary>
		private async void p_ButtonDismissAll_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (BusyOrWaiting(true, true))
				{
					return;
				}

				if (p_CategoryPanel.Text.StartsWith("Terminated"))
				{
					// Only a dialog result equal to DialogResult.OK, compared as int, clears the
					// list.
					if ((await p_MainDialog.Show(string.Format("Dismiss all {0} threat(s)? They can not be recovered later.", p_CategoryPanel.Threats.Count), "RensaRix", IconTypes.Question, "Yes", "No", string.Empty, true, true, true)).Equals((int)DialogResult.OK))
					{
						ClearThreats(true);
					}
				}
				else
				{
					if ((await p_MainDialog.Show(string.Format("Dismiss all {0} alert(s)? They can not be recovered later.", p_CategoryPanel.Alerts.Count), "RensaRix", IconTypes.Question, "Yes", "No", string.Empty, true, true, true)).Equals((int)DialogResult.OK))
					{
						ClearAlerts(true);
					}
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonDismissAll_MouseEnter(object sender, EventArgs e)
		{
			try
			{
				if (!p_TipInfo.Visible)
				{
					p_TipInfo.BringToFront();
					// The tip is placed 120 pixels left of the button at a y of 28 in a 110×36
					// box; the threats tip uses 90 and 80 for its shorter text.
					p_TipInfo.SetBounds(p_ButtonDismissAll.Bounds.X - 120, 28, 110, 36);
					p_TipInfo.Text = "Dismiss all";
					p_TipInfo.Visible = Settings.Default.ShowInfoTips;
					p_TipVPN.Visible = false;
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonDismissAll_MouseLeave(object sender, EventArgs e)
		{
			try
			{
				if (p_TipInfo.Visible)
				{
					p_TipInfo.Visible = false;
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonDismissAll_MouseMove(object sender, MouseEventArgs e)
		{
			if (p_ButtonDismissAll.Bounds.Contains(e.Location))
			{
				p_ButtonDismissAll_MouseEnter(sender, e);
			}
			else
			{
				p_ButtonDismissAll_MouseLeave(sender, e);
			}
		}

		private void p_ButtonThreats_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (BusyOrWaiting(true, true))
				{
					return;
				}

				// A scan panel docked to Fill is shown again; otherwise the terminated-threat info
				// is fetched.
				if (p_PanelScan.Dock.Equals(DockStyle.Fill))
				{
					p_PanelScan.Show(true);
				}
				else
				{
					GetTerminatedThreatInfo(true, 0);
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonThreats_MouseEnter(object sender, EventArgs e)
		{
			try
			{
				if (!p_TipInfo.Visible)
				{
					p_TipInfo.BringToFront();
					p_TipInfo.SetBounds(p_ButtonThreats.Bounds.X - 90, 28, 80, 36);
					p_TipInfo.Text = "Threats";
					p_TipInfo.Visible = Settings.Default.ShowInfoTips;
					p_TipVPN.Visible = false;
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonThreats_MouseLeave(object sender, EventArgs e)
		{
			try
			{
				if (p_TipInfo.Visible)
				{
					p_TipInfo.Visible = false;
					Invalidate();
				}
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}

		private void p_ButtonThreats_MouseMove(object sender, MouseEventArgs e)
		{
			if (p_ButtonThreats.Bounds.Contains(e.Location))
			{
				p_ButtonThreats_MouseEnter(sender, e);
			}
			else
			{
				p_ButtonThreats_MouseLeave(sender, e);
			}
		}

		private void p_ButtonAlerts_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				bool vpnSettings = p_LabelSettingsTitle.Text.Equals("Connect\u2004Automatically") || p_LabelSettingsTitle.Text.Equals("Ad && Malware Blocking");
				bool advancedVPNSettings = p_LabelSettingsTitle.Text.Equals("Application Guard") || p_LabelSettingsTitle.Text.Equals("Regenerate Key") || p_LabelSettingsTitle.Text.Equals("Default Port");
				bool antivirusSettings = p_LabelSettingsTitle.Text.Equals("Protection Tier") || p_LabelSettingsTitle.Text.Equals("Exclusions");

				if (BusyOrWaiting(true, true))
				{
					return;
				}

				// Settings are saved for the VPN and antivirus settings titles and for Application
				// Guard. Regenerate Key and Default Port are also advanced VPN settings but are never
				// saved here.
				if (vpnSettings || p_LabelSettingsTitle.Text.Equals("Application Guard") || antivirusSettings)
				{
					SaveCurrentSettings(0);
				}
				// The three flags are passed on as computed, including advancedVPNSettings, whose
				// pages are not all saved above.
				ShowCategoryPanel(true, false, vpnSettings, advancedVPNSettings, false, antivirusSettings);
			}
			catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true); }
		}
		#endregion
	}
}
