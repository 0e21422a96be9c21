/*
 * Implements part of the main UI control: repainting its visible panels, collecting and posting
 * user feedback, and sending requests through p_Communicator to change the protection tier, check
 * for app updates, look up the client's country and send a forgot-password e-mail. Each request
 * runs a blocking SendCommand on a worker task while the UI thread pumps messages with
 * Application.DoEvents until that task ends. The update, country and password requests then pass
 * their result and ServerError list to a matching Completed method on the UI thread. Their loops
 * treat a Response1 reply as success and retry failed or null replies after WaitTime until the try
 * count reaches MaximumTries. An Unauthorized_Request error in the kept errors leads to Logout in
 * the update and country completions. ChangeProtectionTier makes a single attempt and passes its
 * failure text through the shared p_DialogText field.
 */
namespace SolnoTia.Frontend {
    using Microsoft.WindowsAPICodePack.Net;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Media;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using RensaRix.Shared;
    using RensaRix.Shared.AV;
    using SolnoTia.Backend;
    using static SolnoTia.Backend.Global;
    using UserFeedbackWebClient = BelneDor.Backend.UserFeedbackWebClient;

    public partial class UI : VirtualUserControl {
		/// <summary>
		/// Hides the base Invalidate with new, so it runs only when called through a UI reference.
		/// It invalidates this control and then each visible child panel and dialog. On Linux each
		/// Invalidate is followed by Update, which paints at once instead of waiting for a later
		/// paint message.
		/// </summary>
		public new void Invalidate() {
			try {
                base.Invalidate();

                if (Platform.IsLinux) {
                    Update();
                }

                // Inside the login panel the landing panel takes priority: when it is visible only
                // it is repainted, otherwise the login panel itself is.
                if (p_PanelLogin.Visible) {
					if (p_PanelLanding.Visible) {
						p_PanelLanding.Invalidate();
						if (Platform.IsLinux) {
							p_PanelLanding.Update();
						}
					} else {
						p_PanelLogin.Invalidate();
						if (Platform.IsLinux) {
							p_PanelLogin.Update();
						}
					}
				}
                if (p_IDCard.Visible) {
					p_IDCard.Invalidate();
					if (Platform.IsLinux) {
						p_IDCard.Update();
					}
				}
				if (p_CategoryPanel.Visible) {
					p_CategoryPanel.Invalidate();
					if (Platform.IsLinux) {
						p_CategoryPanel.Update();
					}
				}
                // p_PanelScan is tested for null before use, so this method still works while that
                // panel is absent.
                if (p_PanelScan != null && p_PanelScan.Visible) {
                    p_PanelScan.Invalidate();
                    if (Platform.IsLinux) {
                        p_PanelScan.Update();
                    }
                }

                if (p_2FADialog.Visible) {
                    p_2FADialog.Invalidate();
					if (Platform.IsLinux) {
						p_2FADialog.Update();
					}
				}
                if (p_LoginDialog.Visible) {
                    p_LoginDialog.Invalidate();
                    if (Platform.IsLinux) {
                        p_LoginDialog.Update();
                    }
                }
                if (p_MainDialog.Visible) {
					p_MainDialog.Invalidate();
					if (Platform.IsLinux) {
						p_MainDialog.Update();
					}
				}
                if (p_AntivirusDialog.Visible) {
					p_AntivirusDialog.Invalidate();
					if (Platform.IsLinux) {
						p_AntivirusDialog.Update();
					}
				}
                if (p_FeedbackDialog.Visible) {
                    p_FeedbackDialog.Invalidate();
                    if (Platform.IsLinux) {
                        p_FeedbackDialog.Update();
                    }
                }
                if (p_ExpiredDialog.Visible) {
					p_ExpiredDialog.Invalidate();
					if (Platform.IsLinux) {
						p_ExpiredDialog.Update();
					}
				}
				if (p_IPDialog.Visible) {
					p_IPDialog.Invalidate();
					if (Platform.IsLinux) {
						p_IPDialog.Update();
					}
				}
			} catch (Exception ex) {
				// An exception from any panel stops the remaining repaints and is only logged.
				LogEvent(GetType(), ex, false, false, true, "Invalidate");
			}
		}

        /// <summary>
        /// async void, so callers cannot await it, and every failure ends in the catch below and is
        /// logged. A null, empty or whitespace eventID makes it do nothing.
        /// </summary>
        public async void RequestUserFeedback(string data, string eventID, bool fatal) {
			try {
				if (!string.IsNullOrWhiteSpace(eventID)) {
                    string feedback = string.Empty;

                    // Fallback name and e-mail for when no login is saved. custom stays true in
                    // that case and goes to the dialog; it becomes false only when saved login
                    // data supplies the name and e-mail.
                    string name = "Unidentified User";
                    string email = "support@helpdesk.example";
                    bool custom = true;
					// Saved LoginData is a JSON LoginDataQL and, when present, replaces both the
					// name and the e-mail. Otherwise only a valid address typed in p_TextEmail
					// replaces the e-mail, and the name keeps its default.
					if (!string.IsNullOrEmpty(Properties.Settings.Default.LoginData)) {
						LoginDataQL loginData = JsonConvert.DeserializeObject<LoginDataQL>(Properties.Settings.Default.LoginData);

                        name = loginData.FirstName + " " + loginData.LastName;
                        email = loginData.Email;
                        custom = false;
					} else if (IsValidEmail(p_TextEmail.Text)) {
						email = p_TextEmail.Text;
					}

                    // The fatal and non-fatal dialogs differ in their texts, icon and first Show
                    // argument. In both cases an empty or whitespace result is treated as no
                    // feedback.
                    if (fatal) {
                        LogEvent(GetType(), "Fatal error occured, event ID: " + eventID, false, false, false, "RequestUserFeedback", false);

                        feedback = await p_FeedbackDialog.Show(false, custom, email, "We've been notified, please tell us what happened.", "Oops! Something went wrong", IconTypes.Exclamation, "What happened? (250 characters)", "Send Crash Report", "Close");
                    } else {
                        LogEvent(GetType(), "Requesting user feedback, event ID: " + eventID, false, false, false, "RequestUserFeedback", false);

                        feedback = await p_FeedbackDialog.Show(true, custom, email, "Send your input and help us improve our software.", "Submit your feedback", IconTypes.Information, "Feedback (250 characters)", "Send Feedback", "Cancel");
                    }

                    if (!string.IsNullOrWhiteSpace(feedback)) {
						// The thank-you dialog is awaited before the upload starts, so the request
						// is sent only after the user dismisses it.
						await p_MainDialog.Show(
							"Thank you for your feedback." + Environment.NewLine +
							"A support representative will be in touch with you shortly.",
							"Send Feedback",
							IconTypes.Information,
							"OK",
							string.Empty,
							string.Empty,
							true,
							true
						);

                        LogEvent(GetType(), "Sending user feedback: " + feedback, false, false, false, "RequestUserFeedback", false);

                        // The client carries the original data, event ID, fatal flag and feedback.
                        // It is also passed as the userToken, so RequestUserFeedbackCompleted can
                        // read it back from the completed event's UserState.
                        UserFeedbackWebClient webClient = new UserFeedbackWebClient(data, eventID, fatal, feedback);
                        webClient.UploadStringCompleted += RequestUserFeedbackCompleted;

                        // Posts the JSON UserFeedback to FeedbackURL without waiting, with the
                        // feedback trimmed first; the outcome arrives in
                        // RequestUserFeedbackCompleted. A malformed FeedbackURL throws from the
                        // Uri constructor and ends in the catch.
                        webClient.UploadStringAsync(
                            new Uri(Properties.Settings.Default.FeedbackURL),
                            WebRequestMethods.Http.Post,
                            JsonConvert.SerializeObject(
                                new UserFeedback(eventID, name, email, feedback.Trim())
                            ),
                            webClient
                        );
                    } else {
                        // Declining to send after a fatal error closes the window. A declined
                        // non-fatal request just returns.
                        if (fatal) {
                            LogEvent(GetType(), "Fatal error occurred, reloading...", false, false, false, "RequestUserFeedback", false);

                            await CloseWindow(false, false);
                        }
                    }
                }
			} catch (Exception ex) {
				LogEvent(GetType(), ex, false, false, true, "RequestUserFeedback");
			}
		}

        /// <summary>
        /// Only the ID card has a layout here: true places it at x 20, y 550 with size 350 by 110,
        /// and false leaves every bound unchanged.
        /// </summary>
        public void UpdateBounds(bool idCard) {
            if (idCard) {
                p_IDCard.SetBounds(20, 550, 350, 110);
            }
        }

        private async void ChangeProtectionTier(AntivirusProtectionTier protectionTier) {
			try {
                // Cleared first so that text left by an earlier call is not shown. Only the worker
                // below sets it, and only on failure.
                p_DialogText = string.Empty;

				Task task = Task.Run(() => {
					string antivirusProtectionTier = JsonConvert.SerializeObject(protectionTier);
					// Result blocks the worker thread, not the UI thread, until SendCommand
					// finishes.
					Command response = p_Communicator.SendCommand(CommandIDs.ChangeProtectionTier, ResponseIDs.Standby_SuccessFail, antivirusProtectionTier, 100).Result;
					if (response != null) {
						// Status is read from the response body before the response ID is checked,
						// so it is available to both the success log and the failure message.
						AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

						// Response1 marks success; any other response ID is a failure, reported
						// with the returned status.
						if (response.ResponseID.Equals(ResponseIDs.Response1)) {
							LogEvent(GetType(), string.Format("AntiVirus Protection Tier changed successfully to {0} with code {1}", antivirusProtectionTier, status), false, false, false, "ChangeProtectionTier", false);
							if (p_DebugMode) {
								debug_Add_AV_Alert(string.Format("Protection tier changed to {0} with code {1}", antivirusProtectionTier, status), Backend.AlertSeverity.Antivirus);
							}
						} else {
                            LogEvent(GetType(), string.Format("Unable to change antivirus protection tier: {0}", status), false, false, false, "ChangeProtectionTier", false);
                            p_DialogText = string.Format("Unable to change antivirus protection tier: {0}. Please try again later or contact support.", status);
                        }
					} else {
                        LogEvent(GetType(), "ChangeProtectionTier command failed, something went wrong", false, false, false, "ChangeProtectionTier", false);
                        p_DialogText = "Unable to change antivirus protection tier, something went wrong. Please try again later or contact support.";
                    }
				});

				// Busy-waits on the UI thread while pumping messages, so the window keeps painting
				// and handling input until the worker ends. That input can re-enter this or other
				// handlers in the meantime.
				while (!task.IsCompleted) {
					Application.DoEvents();
				}

				// A dialog appears only when the worker left a message.
				if (!string.IsNullOrEmpty(p_DialogText)) {
                    await p_MainDialog.Show(p_DialogText, "Change Protection Tier", IconTypes.Antivirus, "OK", string.Empty, string.Empty, true, true, false, 1);
                }

                // Cleared again after the dialog, so the next caller starts from an empty field.
                p_DialogText = string.Empty;
            } catch (Exception ex) {
				LogEvent(GetType(), ex, false, true, true, "ChangeProtectionTier");
			}
		}
		
		/// <summary>
		/// tries is the number of attempts already spent, so a retry started from
		/// CheckAppUpdatesCompleted continues the count instead of restarting it. With no network
		/// only NoInternetConnection runs, and no completion method is called.
		/// </summary>
		private void CheckAppUpdates(bool notification, int tries = 0) {
			UpdateNetwork(false, false);
			if (p_Network == null) {
				NoInternetConnection(false, false);
			} else {
				Command response = null;
				string version = string.Empty;
				List<ServerError> errors = new List<ServerError>();
				ServiceResponse<StatusCodes, AppQL> result = null;
				bool success = false;

                // The update button stays disabled for the whole request and is enabled again
                // after the worker ends, whatever the outcome.
                p_ButtonUpdate.Enabled = false;
                try {
					Task task = Task.Run(() => {
						while (true) {
							// The same request value is sent on every attempt.
							string downloadVersion = "STABLE";

							response = p_Communicator.SendCommand(CommandIDs.CheckAppUpdates, ResponseIDs.Standby_SuccessFail, downloadVersion, 300).Result;
							if (response != null) {
								success = response.ResponseID.Equals(ResponseIDs.Response1);
								result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AppQL>>(response.Info);
								if (success) {
									version = result.Data.Version;
									break;
								} else {
									response = null;
									version = string.Empty;
									// A failure is retried while tries is below MaximumTries,
									// except a Bad_Bearer_Token status, which stops at once. Each
									// retry increments the captured tries. With MaximumTries 3 and
									// tries starting at 0, attempts run at tries 0, 1, 2 and 3,
									// four in all, before the server errors are kept.
									if (tries < Properties.Settings.Default.MaximumTries && !result.Status.Equals(StatusCodes.Bad_Bearer_Token)) {
										LogEvent(GetType(), string.Format("Failure checking app updates: {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "CheckAppUpdates", false);
										if (Properties.Settings.Default.WaitTime > 0) {
											// WaitTime is logged as seconds and multiplied by 1000
											// for Wait.
											Wait(Properties.Settings.Default.WaitTime * 1000);
										}
									} else {
                                        errors = result.Errors;
										if (p_DebugMode) {
                                            foreach (ServerError error in errors) {
                                                debug_Add_Settings_Alert(string.Format("{0}: {1}", error.Status, error.Message), Backend.AlertSeverity.High);
                                            }
                                        }
                                        SystemSounds.Asterisk.Play();

										break;
									}
								}
							} else {
								// A null response retries on the same counter. Once the counter is
								// used up, it is recorded as a Null_Response error so the
								// completion step sees a failure.
								if (tries < Properties.Settings.Default.MaximumTries) {
									LogEvent(GetType(), string.Format("CheckAppUpdates response is NULL: {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "CheckAppUpdates", false);
									if (Properties.Settings.Default.WaitTime > 0) {
										Wait(Properties.Settings.Default.WaitTime * 1000);
									}
								} else {
									errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("CheckAppUpdates response is NULL, exceeded maximum tries ({0})", Properties.Settings.Default.MaximumTries)));
									break;
								}
							}
						}
					});

					// An exception inside the lambda faults the task, which then counts as
					// completed, and it is not rethrown here. The method goes on to the completion
					// step with whatever values were already set.
					while (!task.IsCompleted) {
						Application.DoEvents();
					}
				} catch (Exception ex) {
					LogEvent(GetType(), ex, false, true, true, "CheckAppUpdates");
				}

                p_ButtonUpdate.Enabled = true;
                // version stays empty unless a successful reply supplied one.
                CheckAppUpdatesCompleted(version, errors, notification, tries);
			}
		}

		/// <summary>
		/// Turns the update-check result into a dialog, a message to the parent window, a logout or
		/// another check.
		/// </summary>
		private async void CheckAppUpdatesCompleted(string version, List<ServerError> errors, bool notification, int tries) {
			try {
				if (!string.IsNullOrEmpty(version)) {
					LogEvent(GetType(), "Checked Windows app updates successfully: " + version, false, false, false, "CheckAppUpdatesCompleted", false);

					// A version of "0" counts as a failed download even though the request
					// succeeded. Like the latest-version dialog, its dialog appears only when
					// notification is set.
					if (version.Equals("0")) {
						LogEvent(GetType(), "Downloading updates failed, something went wrong", false, false, false, "CheckAppUpdatesCompleted", false);
						if (notification) {
							await p_MainDialog.Show(
								"Downloading updates failed, please try again later or contact support.",
								"RensaRix",
								IconTypes.AppLogo,
								"OK",
								string.Empty,
								string.Empty,
								true,
								true,
								true
							);
						}
					} else {
						// Both versions are compared as System.Version values, revision included,
						// and only the first three parts are formatted for messages. A string
						// Version.Parse cannot read throws and ends in the catch.
						Version appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
						string appVersionString = string.Format("{0}.{1}.{2}", appVersion.Major, appVersion.Minor, appVersion.Build);

						Version cloudVersion = Version.Parse(version);
						string cloudVersionString = string.Format("{0}.{1}.{2}", cloudVersion.Major, cloudVersion.Minor, cloudVersion.Build);
						if (cloudVersion > appVersion) {
                            LogEvent(GetType(), "New version detected: " + cloudVersionString + " > " + appVersionString, false, false, false, "CheckAppUpdatesCompleted", false);

                            // This dialog appears whether or not notification is set, and it is
                            // awaited before the parent window is messaged.
                            await p_MainDialog.Show(
								"A new version of RensaRix" + Environment.NewLine +
								"(" + cloudVersionString + ") is now available!",
								"RensaRix",
								IconTypes.AppLogo,
								"Update Now",
								string.Empty,
								string.Empty,
								true,
								false,
								false
							);

							// The parent gets WM_USER with wParam 300 and lParam 2 when the major
							// or the minor number is higher, and lParam 1 otherwise. For app
							// 1.2.9, a cloud 1.3.0 or 2.0.0 gives 2 and a cloud 1.2.10 gives 1.
							if (cloudVersion.Major > appVersion.Major || cloudVersion.Minor > appVersion.Minor) {
								Win32.SendMessage(Parent.Handle, Win32.WM_USER, (IntPtr)300, (IntPtr)2);
							} else {
								Win32.SendMessage(Parent.Handle, Win32.WM_USER, (IntPtr)300, (IntPtr)1);
							}
						} else {
							LogEvent(GetType(), "Same/old version detected: " + cloudVersionString + " <= " + appVersionString, false, false, false, "CheckAppUpdatesCompleted", false);
							if (notification) {
								await p_MainDialog.Show(
									"You are using the latest version (" + appVersionString + "), please try again later.",
									"RensaRix",
									IconTypes.AppLogo,
									"OK",
									string.Empty,
									string.Empty,
									true,
									true,
									true
								);
							}
						}
					}
				} else {
					LogEvent(GetType(), string.Format("Failure checking app updates, errors: {0}", errors.Count), false, false, false, "CheckAppUpdatesCompleted", false);
					
					// Any Unauthorized_Request among the errors logs the user out and skips every
					// other kind of failure handling.
					bool unauthorizedRequest = false;
                    foreach (ServerError error in errors) {
						LogEvent(GetType(), string.Format("Error status: {0}, Message: {1}", error.Status, error.Message), false, false, false, "CheckAppUpdatesCompleted", false);
						if (error.Status.Equals(StatusCodes.Unauthorized_Request)) {
							unauthorizedRequest = true;
						}
					}

					if (unauthorizedRequest) {
						LogEvent(GetType(), "Unauthorized request, logging out...", false, false, false, "CheckAppUpdatesCompleted", false);
						Logout();
					} else {
						// An empty error list means no server error was kept, as when the worker
						// faulted or a successful reply had an empty version. That case retries by
						// calling CheckAppUpdates again with the running try count.
						if (errors.Count.Equals(0)) {
							// The recursion ends because tries only grows. Once it reaches
							// MaximumTries, an Unknown_Failure is recorded and a sound plays, with
							// no dialog.
							if (tries < Properties.Settings.Default.MaximumTries) {
								LogEvent(GetType(), string.Format("Failure checking app updates {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "CheckAppUpdatesCompleted", false);
                                if (Properties.Settings.Default.WaitTime > 0) {
                                    Wait(Properties.Settings.Default.WaitTime * 1000);
                                }

								CheckAppUpdates(notification, tries);
							} else {
								ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure checking app updates (something went wrong)");
								errors.Add(error);
								if (p_DebugMode) {
									debug_Add_Settings_Alert(string.Format("{0}: {1}", error.Status, error.Message), Backend.AlertSeverity.High);
								}
								SystemSounds.Asterisk.Play();
							}
						} else {
							// Kept server errors produce a dialog only when notification is set;
							// otherwise they are only logged.
							if (notification) {
								await p_MainDialog.Show(
									"Unable to check for updates, please try again later.",
									"RensaRix",
									IconTypes.Error,
									"OK",
									string.Empty,
									string.Empty,
									true,
									true,
									true
								);
							}
						}
					}
				}
			} catch (Exception ex) {
				LogEvent(GetType(), ex, false, true, true, "CheckAppUpdatesCompleted");
			}
		}

		/// <summary>
		/// Looks up the client's location once through the service and passes it to
		/// ClientCountryCompleted. Unlike the other requests it checks no network state, changes no
		/// controls, starts tries at 0 and sends an empty string as its data.
		/// </summary>
		private void ClientCountry() {
			Command response = null;
			VsVpnIpInfoQL clientCountryData = null;
			List<ServerError> errors = new List<ServerError>();
			ServiceResponse<StatusCodes, VsVpnIpInfoQL> result = null;

			string data = string.Empty;
			bool success = false;
			int tries = 0;

			try {
				Task task = Task.Run(() => {
					while (true) {
						response = p_Communicator.SendCommand(CommandIDs.ClientCountry, ResponseIDs.Standby_SuccessFail, data, 100).Result;
						if (response != null) {
							success = response.ResponseID.Equals(ResponseIDs.Response1);
							result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, VsVpnIpInfoQL>>(response.Info);
							if (success) {
								clientCountryData = result.Data;
								break;
							} else {
                                response = null;
                                clientCountryData = null;
                                // Every failure status is retried up to MaximumTries, since
                                // Bad_Bearer_Token gets no early stop here.
                                if (tries < Properties.Settings.Default.MaximumTries) {
									LogEvent(GetType(), string.Format("Failure retrieving client country: {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "ClientCountry", false);
									if (Properties.Settings.Default.WaitTime > 0) {
										Wait(Properties.Settings.Default.WaitTime * 1000);
									}
								} else {
                                    errors = result.Errors;
                                    if (p_DebugMode) {
										foreach (ServerError error in errors) {
											debug_Add_Settings_Alert(string.Format("{0}: {1}", error.Status, error.Message), Backend.AlertSeverity.High);
										}
									}
                                    SystemSounds.Asterisk.Play();

                                    break;
                                }
							}
						} else {
							if (tries < Properties.Settings.Default.MaximumTries) {
								LogEvent(GetType(), string.Format("ClientCountry response is NULL: {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "ClientCountry", false);
								if (Properties.Settings.Default.WaitTime > 0) {
									Wait(Properties.Settings.Default.WaitTime * 1000);
								}
							} else {
								errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("ClientCountry response is NULL, exceeded maximum tries ({0})", Properties.Settings.Default.MaximumTries)));
								break;
							}
                        }
					}
				});

				while (!task.IsCompleted) {
					Application.DoEvents();
				}
			} catch (Exception ex) {
				LogEvent(GetType(), ex, false, true, true, "ClientCountry");
			}

			// Also called after an exception, with clientCountryData null and whatever errors were
			// gathered.
			ClientCountryCompleted(clientCountryData, errors);
		}

		private void ClientCountryCompleted(VsVpnIpInfoQL clientCountryData, List<ServerError> errors) {
			try {
				if (clientCountryData != null) {
					LogEvent(GetType(), "Client country retrieved successfully: " + clientCountryData.CountryName, false, false, false, "ClientCountryCompleted", false);

					// Only the location fields come from the lookup. The other VPNStatus arguments
					// are fixed values: false, ConnectionTypes.Fastest and three zeros.
					UpdateVPNStatus(new VPNStatus(false, ConnectionTypes.Fastest, clientCountryData.City, clientCountryData.State, clientCountryData.CountryName, clientCountryData.CountryCode, clientCountryData.Ip, clientCountryData.ISP, 0, 0, 0), false, false);
				} else {
					// Without data, an Unauthorized_Request error logs the user out. Any other
					// outcome, including an empty error list, is only logged.
					bool unauthorizedRequest = false;
					foreach (ServerError error in errors) {
						if (error.Status.Equals(StatusCodes.Unauthorized_Request)) {
							unauthorizedRequest = true;
						}
					}

					if (unauthorizedRequest) {
						LogEvent(GetType(), "Unauthorized request, logging out...", false, false, false, "ClientCountryCompleted", false);
						Logout();
					} else {
						LogEvent(GetType(), string.Format("Failure retrieving client country, errors: {0}", errors.Count), false, false, false, "ClientCountryCompleted", false);
						foreach (ServerError error in errors) {
							LogEvent(GetType(), string.Format("Error status: {0}, Message: {1}", error.Status, error.Message), false, false, false, "ClientCountryCompleted", false);
						}
					}
				}
			} catch (Exception ex) {
				LogEvent(GetType(), ex, false, true, true, "ClientCountryCompleted");
			}
		}

		/// <summary>
		/// Asks the service to send a reset e-mail to the given address. Continue and Back are
		/// hidden and the progress wheel is shown while the worker runs. Afterwards the wheel is
		/// hidden and Back shown again, while Continue is left hidden.
		/// </summary>
		private void ForgotPassword(string email, bool notification) {
			UpdateNetwork(true, false);
			if (p_Network == null) {
				NoInternetConnection(true, false);
			} else {
				Command response = null;
				bool emailSent = false;
				List<ServerError> errors = new List<ServerError>();
				ServiceResponse<StatusCodes, bool> result = null;
				bool success = false;
				int tries = 0;

                p_ButtonContinue1.Visible = false;
                p_ButtonBack.Visible = false;
                p_WheelLogin.Visible = true;
                try {
					Task task = Task.Run(() => {
						while (true) {
							response = p_Communicator.SendCommand(CommandIDs.ForgotPassword, ResponseIDs.Standby_SuccessFail, email, 100).Result;
							if (response != null) {
								success = response.ResponseID.Equals(ResponseIDs.Response1);
								result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, bool>>(response.Info);
								if (success) {
                                    // A success reply whose data is false still ends the loop,
                                    // with emailSent false and no errors. The completion step then
                                    // reports a failure with zero errors.
                                    emailSent = result.Data;
                                    break;
								} else {
                                    response = null;
                                    emailSent = false;
                                    // As in the update check, a Bad_Bearer_Token status ends the
                                    // retries at once and keeps the server's errors.
                                    if (tries < Properties.Settings.Default.MaximumTries && !result.Status.Equals(StatusCodes.Bad_Bearer_Token)) {
									    LogEvent(GetType(), string.Format("Failure sending forgot password e-mail: {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "ForgotPassword", false);
                                        if (Properties.Settings.Default.WaitTime > 0) {
											Wait(Properties.Settings.Default.WaitTime * 1000);
                                        }
                                    } else {
                                        errors = result.Errors;
                                        if (p_DebugMode) {
											foreach (ServerError error in errors) {
												debug_Add_Settings_Alert(string.Format("{0}: {1}", error.Status, error.Message), Backend.AlertSeverity.High);
											}
										}
										SystemSounds.Asterisk.Play();

										break;
									}
								}
							} else {
								if (tries < Properties.Settings.Default.MaximumTries) {
									LogEvent(GetType(), string.Format("ForgotPassword response is NULL: {0}/{1}, retrying in {2} second(s)...", ++tries, Properties.Settings.Default.MaximumTries, Properties.Settings.Default.WaitTime), false, false, false, "ForgotPassword", false);
									if (Properties.Settings.Default.WaitTime > 0) {
										Wait(Properties.Settings.Default.WaitTime * 1000);
									}
								} else {
									errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("ForgotPassword response is NULL, exceeded maximum tries ({0})", Properties.Settings.Default.MaximumTries)));
									break;
								}
							}
						}
					});

					while (!task.IsCompleted) {
						Application.DoEvents();
					}
                } catch (Exception ex) {
					LogEvent(GetType(), ex, false, true, true, "ForgotPassword");
				}

                p_WheelLogin.Visible = false;
                p_ButtonBack.Visible = true;
                // notification only decides whether a failure dialog appears.
                ForgotPasswordCompleted(emailSent, errors, notification);
			}
		}

		private async void ForgotPasswordCompleted(bool emailSent, List<ServerError> errors, bool notification) {
			try {
				// On success the request form is replaced by the confirmation texts, which repeat
				// the address from p_TextEmail1. This control's own Invalidate then repaints the
				// visible panels.
				if (emailSent) {
					p_LabelTitle1.Visible = false;
					p_LabelReset.Visible = false;
					p_LabelEmail1.Visible = false;
					p_TextEmail1.Visible = false;
					p_ButtonContinue1.Visible = false;
					p_LabelTitle2.Text = "We've sent a link to your email:" + Environment.NewLine + p_TextEmail1.Text;
					p_LabelTitle2.Visible = true;
					p_LabelRequest.Text = "Check your email for instructions on how to reset your password." + Environment.NewLine + Environment.NewLine + "Can't find it? Try checking your spam or junk folder.";
					p_LabelRequest.Visible = true;
					Invalidate();
				} else {
					LogEvent(GetType(), string.Format("Failure sending forgot password e-mail, errors: {0}", errors.Count), false, false, false, "ForgotPasswordCompleted", false);
					foreach (ServerError error in errors) {
						LogEvent(GetType(), string.Format("Error status: {0}, Message: {1}", error.Status, error.Message), false, false, false, "ForgotPasswordCompleted", false);
					}
					// The failure is shown through p_LoginDialog rather than p_MainDialog, and
					// only when notification is set.
					if (notification) {
						await p_LoginDialog.Show(
							"Unable to send forgot password e-mail, please try again later.",
							"RensaRix",
							IconTypes.Error,
							"OK",
							string.Empty,
							string.Empty,
							true,
							true,
							true
						);
					}
				}
			} catch (Exception ex) {
				LogEvent(GetType(), ex, false, true, true, "ForgotPasswordCompleted");
			}
		}
	}
}
