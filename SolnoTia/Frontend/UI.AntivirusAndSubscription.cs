/*
 * Fetches antivirus exclusions, terminated threat info and subscription details from the backend,
 * sends the antivirus install or cancel command, and fills the form's lists and panels from the
 * results. Each request runs a loop on a worker task that sends one command through p_Communicator
 * and deserializes the JSON reply into a ServiceResponse. The loop retries null replies up to
 * MaximumTries, waiting WaitTime seconds between tries; the three fetches also retry failed
 * replies. While the task runs, the UI thread pumps messages until it finishes. The exclusion and
 * threat completion methods then fill the view, log out on an Unauthorized_Request error, or
 * restart the fetch with the same running try count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	public partial class UI : VirtualUserControl
	{
		#region Antivirus
		/// <summary>
		/// Blocks until the exclusion list is fetched, then hands the list, or null with errors, to
		/// GetExclusionsCompleted along with the try count. tries is captured by the worker lambda,
		/// so retries made inside the task raise the value passed on. For example, with
		/// MaximumTries 3 and WaitTime 2, a first failure makes tries 1 and waits 2000 ms. Once
		/// tries reaches 3, the next failure ends the loop, giving four requests in all.
		/// </summary>
		private void GetExclusions(int tries = 0)
		{
			// These locals are written by the worker task and read after it finishes; the polling
			// loop below is what keeps the read after those writes.
			Command response = null;
			List<string> exclusions = null;
			List<ServerError> errors = new List<ServerError>();
			ServiceResponse<AVM_Status_Code, List<string>> result = null;
			bool success = false;

			try
			{
				Task task = Task.Run(() =>
				{
					while (true)
					{
						response = p_Communicator.SendCommand(CommandIDs.GetExclusions, ResponseIDs.Standby_SuccessFail, string.Empty, 100).Result;
						if (response != null)
						{
							// Only Response1 counts as success; any other response ID is handled
							// as a failed reply.
							success = response.ResponseID.Equals(ResponseIDs.Response1);
							// Info is parsed whether or not the call succeeded, because a failed
							// reply carries its Errors in it.
							result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, List<string>>>(response.Info);
							if (success)
							{
								//success
								exclusions = result.Data;
							}
							else
							{
								//failure
								response = null;
								// Clearing response and exclusions keeps a failed reply from being
								// reported as data when the loop ends.
								exclusions = null;

								// A failed reply is retried while tries is below MaximumTries;
								// result.Errors is only taken once the tries run out, so errors
								// from earlier attempts are dropped.
								if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
								{
									tries++;
									Global.LogEvent(this.GetType(), string.Format("Failure retrieving exclusions: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetExclusions", false);
									if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
									{
										Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
									}

									continue;
								}

								//log errors
								errors = result.Errors;
								// Debug alerts appear only in debug mode; the errors still reach
								// the completion method either way.
								if (p_DebugMode)
								{
									foreach (ServerError error in errors)
									{
										debug_Add_AV_Alert(string.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.Antivirus);
									}
								}

								SystemSounds.Asterisk.Play();
							}

							// Any non-null reply ends the loop here, whether it succeeded or ran
							// out of retries.
							break;
						}

						//null response
						if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
						{
							tries++;
							Global.LogEvent(this.GetType(), string.Format("GetExclusions response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetExclusions", false);
							if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
							{
								Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
							}

							continue;
						}

						// A Null_Response error is recorded here so the completion method sees a
						// non-empty error list and does not start another round.
						errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("GetExclusions response is NULL, exceeded maximum tries ({0})", SolnoTia.Properties.Settings.Default.MaximumTries)));
						break;
					}
				});
				// Pumps the UI message queue while polling, so the form keeps repainting and other
				// event handlers can run during the wait. An exception inside the task stays on
				// the task, since neither Wait nor Result is read, and the locals then keep their
				// initial values.
				while (!task.IsCompleted)
				{
					Application.DoEvents();
				}
			}
			catch (Exception e)
			{
				// This catch covers starting the task and the polling loop; the completion call
				// below still runs after it logs.
				Global.LogEvent(this.GetType(), e, false, true, true, "GetExclusions");
			}

			GetExclusionsCompleted(exclusions, errors, tries);
		}

		/// <summary>
		/// Rebuilds the exclusions list view from a fetched list, or handles a failed fetch. A
		/// failure leads to a logout on Unauthorized_Request, to another fetch when no error was
		/// given and tries remain, or to a final Unknown_Failure alert.
		/// </summary>
		private void GetExclusionsCompleted(List<string> exclusions, List<ServerError> errors, int tries)
		{
			// The list is cleared before the try, so a failed fetch leaves it empty rather than
			// showing stale entries.
			p_ListExclusions.Items.Clear();
			try
			{
				if (exclusions != null)
				{
					Global.LogEvent(this.GetType(), string.Format("Exclusions retrieved successfully: {0}", exclusions.Count), false, false, false, "GetExclusionsCompleted", false);

					// Entries that exist neither as a file nor as a folder right now are skipped,
					// so the list can hold fewer items than the count logged above.
					foreach (string exclusion in exclusions)
					{
						//Get icons
						if (File.Exists(exclusion)) //file
						{
							//get icon
							p_ImageListExclusions.Images.Add(Icon.ExtractAssociatedIcon(exclusion));

							//create item
							ListViewItem item = new ListViewItem(Path.GetFileName(exclusion))
							{
								ImageIndex = p_ImageListExclusions.Images.Count - 1
							};
							// The first column shows the file name and this second column its
							// folder; the item's ImageIndex is the icon appended just before it.
							item.SubItems.Add(Path.GetDirectoryName(exclusion));
							p_ListExclusions.Items.Add(item);
						}
						else if (System.IO.Directory.Exists(exclusion)) //folder
						{
							string name = exclusion;
							string path = string.Empty;

							DirectoryInfo info = new DirectoryInfo(exclusion);
							// Paths of three characters or fewer, such as the drive root C:\, have
							// no parent folder, so the whole path stays as the name and the folder
							// column stays empty. D:\Games instead shows Games with D:\ as its
							// folder.
							if (exclusion.Length > 3)
							{
								name = info.Name;
								path = info.Parent.FullName;
							}

							//get icon
							p_ImageListExclusions.Images.Add(Properties.Resources.Directory);

							//create item
							ListViewItem item = new ListViewItem(name)
							{
								ImageIndex = p_ImageListExclusions.Images.Count - 1
							};
							item.SubItems.Add(path);
							p_ListExclusions.Items.Add(item);
						}
					}
				}
				else //failure
				{
					Global.LogEvent(this.GetType(), string.Format("Failure retrieving exclusions, errors: {0}", errors.Count), false, false, false, "GetExclusionsCompleted", false);

					//check for unauthorized requests
					bool unauthorized = false;
					// Every error is logged, and one Unauthorized_Request among them is enough to
					// log out.
					foreach (ServerError error in errors)
					{
						Global.LogEvent(this.GetType(), string.Format("Error status: {0}, Message: {1}", error.Status, error.Message), false, false, false, "GetExclusionsCompleted", false);
						if (error.Status.Equals(StatusCodes.Unauthorized_Request))
						{
							unauthorized = true;
						}
					}

					if (unauthorized) //unauthorized
					{
						Global.LogEvent(this.GetType(), "Unauthorized request, logging out...", false, false, false, "GetExclusionsCompleted", false);
						Logout();
						return;
					}

					//other failure
					if (errors.Count.Equals(0)) //no errors given
					{
						// This retry applies only when the fetch failed with an empty error list.
						// That happens when a successful reply carried null data, a failed reply
						// listed no errors, or the worker task faulted. It calls GetExclusions
						// again with the current tries, so both retry stages share one limit.
						if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
						{
							tries++;
							Global.LogEvent(this.GetType(), string.Format("Failure retrieving exclusions {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetExclusionsCompleted", false);
							if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
							{
								Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
							}

							GetExclusions(tries);
							return;
						}

						//terminate with error
						ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure retrieving exclusions (something went wrong)");

						// Recording the Unknown_Failure marks that the retries ran out even though
						// no error had been reported.
						errors.Add(error);
						if (p_DebugMode)
						{
							debug_Add_Settings_Alert(string.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.High);
						}

						SystemSounds.Asterisk.Play();
						// Returning here skips the title update and Invalidate.
						return;
					}
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(this.GetType(), e, false, true, true, "GetExclusionsCompleted");
			}

			//update display
			if (p_CategoryPanel.Text.StartsWith("Exclusion"))
			{
				// Reached on success, and on a failure whose errors exclude Unauthorized_Request,
				// which shows the emptied list. The title count is only rewritten while the panel
				// shows exclusions.
				p_CategoryPanel.Text = string.Format("Exclusions ({0})", p_ListExclusions.Items.Count);
			}
			Invalidate();
		}

		/// <summary>
		/// Checks the network, then fetches subscription details with the same retry loop as
		/// GetExclusions and passes the outcome to GetSubscriptionDetailsCompleted; firstTime and
		/// animate are only forwarded. A null loginData skips the request and completes at once
		/// with no details and an empty error list.
		/// </summary>
		private void GetSubscriptionDetails(LoginDataQL loginData, bool firstTime, bool animate, int tries = 0)
		{
			//update networking
			UpdateNetwork(true, false);
			// When p_Network is null after UpdateNetwork, the no-connection state is shown and the
			// completion method is not called.
			if (p_Network == null)
			{
				NoInternetConnection(false, false);
				return;
			}

			if (loginData == null)
			{
				GetSubscriptionDetailsCompleted(null, new List<ServerError>(), loginData, firstTime, animate, tries);
			}
			else
			{
				//prepare
				Command response = null;
				SubscriptionDetails subscriptionDetails = null;
				List<ServerError> errors = new List<ServerError>();
				ServiceResponse<StatusCodes, SubscriptionDetails> result = null;
				bool success = false;
				// The loading wheel is shown before the message-pumping wait below, so it is
				// visible while the request runs.
				p_WheelLanding.Visible = true;

				try
				{
					Task task = Task.Run(() =>
					{
						while (true)
						{
							response = p_Communicator.SendCommand(CommandIDs.SubscriptionDetails, ResponseIDs.Standby_SuccessFail, string.Empty, 100).Result;
							if (response != null)
							{
								success = response.ResponseID.Equals(ResponseIDs.Response1);
								result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, SubscriptionDetails>>(response.Info);
								if (success)
								{
									//success
									subscriptionDetails = result.Data;
								}
								else
								{
									//failure
									response = null;
									subscriptionDetails = null;
									// Unlike the antivirus fetches, a Bad_Bearer_Token status is
									// not retried: the loop takes result.Errors at once and ends.
									if (tries < SolnoTia.Properties.Settings.Default.MaximumTries && result.Status != StatusCodes.Bad_Bearer_Token)
									{
										tries++;
										Global.LogEvent(this.GetType(), string.Format("Failure retrieving Subscription details: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetSubscriptionDetails", false);
										if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
										{
											Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
										}

										continue;
									}

									//log errors
									errors = result.Errors;
									if (p_DebugMode)
									{
										foreach (ServerError error in errors)
										{
											debug_Add_VPN_Alert(string.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.High);
										}
									}

									SystemSounds.Asterisk.Play();
								}

								break;
							}

							//null response
							if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
							{
								tries++;
								Global.LogEvent(this.GetType(), string.Format("GetSubscriptionDetails response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetSubscriptionDetails", false);
								if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
								{
									Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
								}

								continue;
							}

							errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("GetSubscriptionDetails response is NULL, exceeded maximum tries ({0})", SolnoTia.Properties.Settings.Default.MaximumTries)));
							break;
						}
					});
					// Same message-pumping wait as in GetExclusions; the details, errors and tries
					// written by the task are read right after it.
					while (!task.IsCompleted)
					{
						Application.DoEvents();
					}
				}
				catch (Exception e)
				{
					Global.LogEvent(this.GetType(), e, false, true, true, "GetSubscriptionDetails");
				}

				//complete
				GetSubscriptionDetailsCompleted(subscriptionDetails, errors, loginData, firstTime, animate, tries);
			}
		}

		/// <summary>
		/// Forwards the outcome to ResetSubscriptionDetails with false as its fourth argument, so
		/// successful, failed and skipped fetches all take one path.
		/// </summary>
		private void GetSubscriptionDetailsCompleted(SubscriptionDetails subscriptionDetails, List<ServerError> errors, LoginDataQL loginData, bool firstTime, bool animate, int tries)
		{
			ResetSubscriptionDetails(subscriptionDetails, errors, loginData, false, firstTime, animate, tries);
		}

		/// <summary>
		/// Fetches the terminated threats with the same retry scheme as GetExclusions and hands
		/// them to GetTerminatedThreatsCompleted. showThreats is only forwarded and decides whether
		/// the panel opens afterwards.
		/// </summary>
		private void GetTerminatedThreatInfo(bool showThreats = false, int tries = 0)
		{
			Command response = null;
			LinkedList<ThreatInfo> threats = null;
			List<ServerError> errors = new List<ServerError>();
			ServiceResponse<AVM_Status_Code, LinkedList<ThreatInfo>> result = null;
			bool success = false;

			try
			{
				Task task = Task.Run(() =>
				{
					while (true)
					{
						response = p_Communicator.SendCommand(CommandIDs.TerminatedThreatInfo, ResponseIDs.Standby_SuccessFail, string.Empty, 100).Result;
						if (response != null)
						{
							success = response.ResponseID.Equals(ResponseIDs.Response1);
							result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, LinkedList<ThreatInfo>>>(response.Info);
							if (success)
							{
								//success
								threats = result.Data;
							}
							else
							{
								//failure
								response = null;
								threats = null;

								if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
								{
									tries++;
									Global.LogEvent(this.GetType(), string.Format("Failure retrieving terminated threat info: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetTerminatedThreatInfo", false);
									if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
									{
										Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
									}

									continue;
								}

								//log errors
								errors = result.Errors;
								if (p_DebugMode)
								{
									foreach (ServerError error in errors)
									{
										debug_Add_AV_Alert(string.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.Antivirus);
									}
								}

								SystemSounds.Asterisk.Play();
							}

							break;
						}

						//null response
						if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
						{
							tries++;
							Global.LogEvent(this.GetType(), string.Format("TerminatedThreatInfo response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetTerminatedThreatInfo", false);
							if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
							{
								Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
							}

							continue;
						}

						errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("TerminatedThreatInfo response is NULL, exceeded maximum tries ({0})", SolnoTia.Properties.Settings.Default.MaximumTries)));
						break;
					}
				});
				while (!task.IsCompleted)
				{
					Application.DoEvents();
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(this.GetType(), e, false, true, true, "GetTerminatedThreatInfo");
			}

			GetTerminatedThreatsCompleted(threats, errors, showThreats, tries);
		}

		private void GetTerminatedThreatsCompleted(LinkedList<ThreatInfo> threats, List<ServerError> errors, bool showThreats, int tries)
		{
			// Threats are cleared first, so a failed fetch leaves the panel with none.
			p_CategoryPanel.Threats.Clear();

			try
			{
				if (threats != null)
				{
					Global.LogEvent(this.GetType(), string.Format("Terminated threat info retrieved successfully: {0}", threats.Count), false, false, false, "GetTerminatedThreatsCompleted", false);

					// Each threat's detection type picks a title, while every threat gets the same
					// description text.
					foreach (ThreatInfo threat in threats)
					{
						string title = string.Empty;
						string description = "A suspicious threat has been detected on the system.";
						// A type not listed in this switch leaves title empty, and such a threat
						// is not added.
						switch (threat.type)
						{
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_ADWARE:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_ADWARE_URL:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_ADWARE_HOST:
								title = "Advertisement (adware) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_MALWARE:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_MALICIOUS_URL:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_MALICIOUS_DELAYED_URL:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_MALICIOUS_HOST:
								title = "Malicious (malware) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_PHISHING:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_PHISHING_URL:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_PHISHING_DELAYED_URL:
								title = "Password theft (phishing) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_RISKWARE:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_RISKWARE_URL:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_RISKWARE_HOST:
								title = "High risk (riskware) software/URL detected";
								break;

							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_HIDDEN:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_UNDETECT:
								title = "Undetectable (hidden) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_ATTACK:
								title = "Payment theft (ransomware) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_PORNWARE:
								title = "X-rated (pornware) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_REGISTRY:
								title = "Registry modification software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_TROJWARE:
								title = "Trojan horse (remote) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_VIRWARE:
								title = "System infecting (virus) software/URL detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_VULNERABILITY:
								title = "Windows system vulnerability detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_ATTACHMENT:
								title = "Harmful/suspicious e-mail attachment detected";
								break;
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_URGENT:
								title = "Urgent (high risk) software/URL detected";
								break;

							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_UNKNOWN:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_UNKNOWN_M:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_SUSPICACTION:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_XFILES:
							case kavsdk8l3.Enums.KAV_DETECT_TYPE.KDT_SOFTWARE:
								title = "Unknown (low risk) threat detected";
								break;
						}

						if (!string.IsNullOrEmpty(title))
						{
							// Danger picks the severity: KDD_CRIT and KDD_HIGH give High, KDD_LOW
							// gives Low, and any other level falls back to the Antivirus severity.
							switch (threat.danger)
							{
								case kavsdk8l3.Enums.KAV_DETECT_DANGER.KDD_CRIT:
								case kavsdk8l3.Enums.KAV_DETECT_DANGER.KDD_HIGH:
									AddThreat(title, description, threat.path, AlertSeverity.High);
									break;
								case kavsdk8l3.Enums.KAV_DETECT_DANGER.KDD_LOW:
									AddThreat(title, description, threat.path, AlertSeverity.Low);
									break;
								default:
									AddThreat(title, description, threat.path, AlertSeverity.Antivirus);
									break;
							}
						}
					}

					//show
					if (showThreats)
					{
						// The panel opens only on a successful fetch, after all threats have been
						// added.
						ShowCategoryPanel(false, true, false, false, false, false);
					}
				}
				else //failure
				{
					Global.LogEvent(this.GetType(), string.Format("Failure retrieving terminated threat info, errors: {0}", errors.Count), false, false, false, "GetTerminatedThreatsCompleted", false);

					//check for unauthorized requests
					bool unauthorized = false;
					foreach (ServerError error in errors)
					{
						Global.LogEvent(this.GetType(), string.Format("Error status: {0}, Message: {1}", error.Status, error.Message), false, false, false, "GetTerminatedThreatsCompleted", false);
						if (error.Status.Equals(StatusCodes.Unauthorized_Request))
						{
							unauthorized = true;
						}
					}

					if (unauthorized) //unauthorized
					{
						Global.LogEvent(this.GetType(), "Unauthorized request, logging out...", false, false, false, "GetTerminatedThreatsCompleted", false);
						Logout();
						return;
					}

					//other failure
					if (errors.Count.Equals(0)) //no errors given
					{
						// As in GetExclusionsCompleted, an empty error list with tries left
						// restarts the fetch with the running count.
						if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
						{
							tries++;
							Global.LogEvent(this.GetType(), string.Format("Failure retrieving terminated threat info {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "GetTerminatedThreatsCompleted", false);
							if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
							{
								Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
							}

							GetTerminatedThreatInfo(showThreats, tries);
							return;
						}

						//terminate with error
						ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure retrieving terminated threat info (something went wrong)");

						errors.Add(error);
						if (p_DebugMode)
						{
							debug_Add_Settings_Alert(string.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.High);
						}

						SystemSounds.Asterisk.Play();
						return;
					}
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(this.GetType(), e, false, true, true, "GetTerminatedThreatsCompleted");
			}

			//update display
			if (p_CategoryPanel.Text.StartsWith("Terminated"))
			{
				// The count comes from the panel's threat list, which holds only threats whose
				// type matched a title.
				p_CategoryPanel.Text = string.Format("Terminated threats ({0})", p_CategoryPanel.Threats.Count);
			}
			Invalidate();
		}

        /// <summary>
        /// Sends the antivirus install command with a start time, then calls InstallAVCompleted
        /// with the start time stored on p_CategoryAntivirus. A normal install sends the current
        /// time; when cancel is set, a fixed date chosen by exitOrLogout is sent. As an async void
        /// method it cannot be awaited: when the dialog is shown, control returns to the caller at
        /// the await and the rest runs once the user answers.
        /// </summary>
        private async void InstallAV(bool cancel, int exitOrLogout, bool showDialog = true, int tries = 0)
        {
            //update networking
            UpdateNetwork(false, false);
            if (p_Network == null)
            {
                NoInternetConnection(false, false);
                return;
            }

            //prepare
            Command response = null;
            List<ServerError> errors = new List<ServerError>();
            ServiceResponse<StatusCodes, DateTime> result = null;
            // startTime defaults to now and is replaced below only on the cancel paths.
            DateTime startTime = DateTime.Now;
            bool success = false;

            if (cancel)
            {
                // exitOrLogout is kept in p_ExitOrLogout; the values 1 and 2 each pick their own
                // fixed date, and any other value is a plain cancel.
                p_ExitOrLogout = exitOrLogout;

                if (p_ExitOrLogout.Equals(1)) //exit
                {
                    startTime = new DateTime(1970, 2, 2, 2, 2, 2);
                }
                else if (p_ExitOrLogout.Equals(2)) //logout
                {
                    startTime = new DateTime(1970, 3, 3, 3, 3, 3);
                }
                else //cancel
                {
                    if (showDialog)
                    {
                        int choice = await p_MainDialog.Show(string.Format("Are you sure you want to cancel{0}Antivirus installation?", Environment.NewLine), "RensaRix - Antivirus", IconTypes.Exclamation, "Yes", "No", string.Empty, true, true, true, 2, 2, 10);
                        // Choice 1 confirms the cancel, and choice 2 returns without sending
                        // anything. Any other value leaves startTime at the current time, so the
                        // command goes out as a normal install.
                        switch (choice)
                        {
                            case 1:
                                Global.LogEvent(this.GetType(), "Install operation cancelled by user", false, false, false, "InstallAV", false);
                                startTime = new DateTime(1970, 1, 1, 1, 1, 1);
                                break;
                            case 2:
                                return;
                        }
                    }
                    else
                    {
                        startTime = new DateTime(1970, 1, 1, 1, 1, 1);
                    }
                }
            }

			try
			{
				Task task = Task.Run(() =>
				{
					while (true)
					{
						// startTime travels as its JSON serialization, the only non-empty payload
						// among these commands.
						response = p_Communicator.SendCommand(CommandIDs.InstallAV, ResponseIDs.Standby_SuccessFail, Newtonsoft.Json.JsonConvert.SerializeObject(startTime), 100).Result;
						if (response != null)
						{
							success = response.ResponseID.Equals(ResponseIDs.Response1);
							result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, DateTime>>(response.Info);
							// A successful reply's data becomes the stored start time; a failed
							// reply sets it to null and, unlike the fetches above, is not retried.
							if (success)
							{
								//success
								p_CategoryAntivirus.StartTime = result.Data;
							}
							else
							{
								//failure
								Global.LogEvent(this.GetType(), "InstallAV response failed, something went wrong", false, false, false, "InstallAV", false);
								p_CategoryAntivirus.StartTime = null;
							}

							break;
						}

						//null response
						if (tries < SolnoTia.Properties.Settings.Default.MaximumTries)
						{
							// Only null replies are retried here, counting up to MaximumTries as
							// in the other methods.
							tries++;
							Global.LogEvent(this.GetType(), string.Format("InstallAV response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, SolnoTia.Properties.Settings.Default.MaximumTries, SolnoTia.Properties.Settings.Default.WaitTime), false, false, false, "InstallAV", false);
							if (SolnoTia.Properties.Settings.Default.WaitTime > 0)
							{
								Global.Wait(SolnoTia.Properties.Settings.Default.WaitTime * 1000);
							}

							continue;
						}

						// This error list goes to InstallAVCompleted, along with the try count
						// reached.
						errors.Add(new ServerError(StatusCodes.Null_Response, string.Format("InstallAV response is NULL, exceeded maximum tries ({0})", SolnoTia.Properties.Settings.Default.MaximumTries)));
						break;
					}
				});
				while (!task.IsCompleted)
				{
					Application.DoEvents();
				}
			}
			catch (Exception e)
			{
				Global.LogEvent(this.GetType(), e, false, true, true, "InstallAV");
			}

			// The start time passed on is whatever the task last wrote: reply data, null after a
			// failed reply, or its earlier value when no reply came at all.
			InstallAVCompleted(p_CategoryAntivirus.StartTime, errors, tries);
		}
		#endregion
	}
}
