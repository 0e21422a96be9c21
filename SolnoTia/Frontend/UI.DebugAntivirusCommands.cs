/*
 * Debug menu handlers on the UI control that each send one antivirus command to the backend
 * through p_Communicator and report the reply. Each handler calls SendCommand on a thread-pool
 * task and blocks there on its Result. Where a reply arrives, the handler deserializes the reply's
 * Info JSON into a ServiceResponse to read its AVM_Status_Code. A reply whose ResponseID equals
 * ResponseIDs.Response1 counts as success, any other reply is a failure, and a null reply means
 * the command got no usable answer. Outcomes go to Global.LogEvent and, in most handlers, to
 * debug_Add_AV_Alert. Some handlers return as soon as the task is queued, while others pump the
 * message loop with Application.DoEvents until the task completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SolnoTia.Backend;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using System.Media;

namespace SolnoTia.Frontend
{
	public partial class UI : VirtualUserControl
	{
		
		/// <summary>
		/// Asks the backend to switch the antivirus protection tier to Full and reports whether the
		/// change was accepted, without waiting on the UI thread.
		/// </summary>
		private void p_MenuAVProtectionTierFull_Click(object sender, EventArgs e)
		{
			try
			{
				// The task is not awaited or stored, so the click handler returns at once and the
				// result is reported later from the pool thread.
				Task task = Task.Run(() =>
				{
					AntivirusProtectionTier protectionTier = AntivirusProtectionTier.Full;
					// The tier goes over the wire as its JSON serialization, not as the enum's
					// ToString text.
					string payload = JsonConvert.SerializeObject(protectionTier);
					// Blocking on Result is done inside Task.Run so the wait for the backend's
					// reply happens on a pool thread rather than the UI thread.
					Command command = p_Communicator.SendCommand(CommandIDs.ChangeProtectionTier, ResponseIDs.Standby_SuccessFail, payload).Result;
					if (command != null)
					{
						// The reply is deserialized before the success test because both branches
						// report the same status code.
						ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
						AVM_Status_Code status = serviceResponse.Status;

						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							// The log line shows the serialized payload text, while the alert
							// shows the enum value formatted by ToString, so the two can differ in
							// form.
							Global.LogEvent(GetType(), $"AntiVirus Protection Tier changed successfully to {payload} with code {status}", false, false, false, "p_MenuAVProtectionTierFull_Click");
							debug_Add_AV_Alert($"Protection tier changed to {protectionTier} with code {status}", AlertSeverity.Antivirus);
						}
						else
						{
							Global.LogEvent(GetType(), $"Unable to change antivirus protection tier: {status}", false, false, false, "p_MenuAVProtectionTierFull_Click");
							debug_Add_AV_Alert($"Protection tier failed to change to {protectionTier} with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						// A null command means SendCommand produced no reply object, so there is
						// no Info to deserialize and no status to report.
						Global.LogEvent(GetType(), $"ChangeProtectionTier command failed, something went wrong", false, false, false, "p_MenuAVProtectionTierFull_Click");
						debug_Add_AV_Alert("ChangeProtectionTier command failed", AlertSeverity.Antivirus);
					}
				});
			}
			catch (Exception exception)
			{
				// Because the task is never awaited, this catch only sees exceptions raised while
				// starting the task; anything thrown inside the lambda stays on the task object.
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuAVProtectionTierFull_Click");
			}
		}


		/// <summary>
		/// Fetches the list of threats the antivirus has terminated and posts one alert line per
		/// threat.
		/// </summary>
		private void p_MenuTerminatedThreatInfo_Click(object sender, EventArgs e)
		{
			try
			{
				Task task = Task.Run(() =>
				{
					// This command carries no data, so an empty payload string is sent.
					string payload = "";
					Command command = p_Communicator.SendCommand(CommandIDs.TerminatedThreatInfo, ResponseIDs.Standby_SuccessFail, payload).Result;
					if (command != null)
					{
						// Unlike the other handlers, the Data part here is a LinkedList of
						// ThreatInfo records rather than a string.
						ServiceResponse<AVM_Status_Code, LinkedList<ThreatInfo>> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, LinkedList<ThreatInfo>>>(command.Info);

						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							LinkedList<ThreatInfo> threatList = serviceResponse.Data;
							Global.LogEvent(GetType(), $"Retrieved terminated threat info successfully: {serviceResponse.Status}", false, false, false, "p_MenuTerminatedThreatInfo_Click");
							// Each threat becomes one alert holding path, name, danger, type and
							// termination type joined by commas; an empty list produces only the
							// log line and no alerts.
							foreach (ThreatInfo threat in threatList)
							{
								debug_Add_AV_Alert($"{threat.path}, {threat.name}, {threat.danger}, {threat.type}, {threat.termination_type}", AlertSeverity.Antivirus);
							}
						}
						else
						{
							// The status is read only on the failure path; the success path logs
							// it straight from serviceResponse.Status.
							AVM_Status_Code status = serviceResponse.Status;
							Global.LogEvent(GetType(), $"Unable to retrieve terminated threat info: {status}", false, false, false, "p_MenuTerminatedThreatInfo_Click");
							debug_Add_AV_Alert($"Unable to retrieve terminated threat info with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						Global.LogEvent(GetType(), $"TerminatedThreatInfo command failed, something went wrong", false, false, false, "p_MenuTerminatedThreatInfo_Click");
						debug_Add_AV_Alert("TerminatedThreatInfo command failed", AlertSeverity.Antivirus);
					}
				});
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuTerminatedThreatInfo_Click");
			}
		}


		/// <summary>
		/// Asks the backend to start a databases update and reports whether it launched; the
		/// handler does not wait for the task.
		/// </summary>
		private void p_MenuUpdateDatabases_Click(object sender, EventArgs e)
		{
			try
			{
				Task task = Task.Run(() =>
				{
					string payload = "";
					// Success here only means the update was launched, not that it finished.
					Command command = p_Communicator.SendCommand(CommandIDs.UpdateDatabases, ResponseIDs.Standby_SuccessFail, payload).Result;
					if (command != null)
					{
						ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
						AVM_Status_Code status = serviceResponse.Status;

						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							Global.LogEvent(GetType(), $"Databases update launched successfully: {status}", false, false, false, "p_MenuUpdateDatabases_Click");
							debug_Add_AV_Alert($"Databases update launched successfully with code {status}", AlertSeverity.Antivirus);
						}
						else
						{
							Global.LogEvent(GetType(), $"Unable to launch databases update: {status}", false, false, false, "p_MenuUpdateDatabases_Click");
							debug_Add_AV_Alert($"Unable to launch databases update with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						Global.LogEvent(GetType(), $"UpdateDatabases command failed, something went wrong", false, false, false, "p_MenuUpdateDatabases_Click");
						debug_Add_AV_Alert("UpdateDatabases command failed", AlertSeverity.Antivirus);
					}
				});
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuUpdateDatabases_Click");
			}
		}


		/// <summary>
		/// Sends the cancel signal for a running databases update and reports the result without
		/// waiting on the UI thread.
		/// </summary>
		private void p_MenuCancelUpdateDatabases_Click(object sender, EventArgs e)
		{
			try
			{
				Task task = Task.Run(() =>
				{
					string payload = "";
					Command command = p_Communicator.SendCommand(CommandIDs.CancelDatabasesUpdate, ResponseIDs.Standby_SuccessFail, payload).Result;
					if (command != null)
					{
						ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
						AVM_Status_Code status = serviceResponse.Status;

						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							// Both log lines in this handler record the raw Info JSON, while the
							// alerts report only the parsed status.
							Global.LogEvent(GetType(), $"Signaled cancel update databases successfully: {command.Info}", false, false, false, "p_MenuCancelUpdateDatabases_Click");
							debug_Add_AV_Alert($"Signaled cancel update databases successfully with code {status}", AlertSeverity.Antivirus);
						}
						else
						{
							Global.LogEvent(GetType(), $"Unable to send the cancel update databases signal: {command.Info}", false, false, false, "p_MenuCancelUpdateDatabases_Click");
							debug_Add_AV_Alert($"Unable to cancel update databases with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						Global.LogEvent(GetType(), $"CancelDatabasesUpdate command failed, something went wrong", false, false, false, "p_MenuCancelUpdateDatabases_Click");
						debug_Add_AV_Alert("CancelDatabasesUpdate command failed", AlertSeverity.Antivirus);
					}
				});
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuCancelUpdateDatabases_Click");
			}
		}


		/// <summary>
		/// Sends the same cancel-update command as the handler above, but keeps the handler running
		/// until the reply arrives and then plays a sound on failure.
		/// </summary>
		private void p_MenuCancelUpdateDatabases_Click_x(object sender, EventArgs e)
		{
			// These locals are captured by the lambda and read after the wait loop, so they hold
			// the task's outcome for the code below it.
			List<ServerError> errors = new List<ServerError>();
			Command response = null;
			bool success = false;
			string payload = "";

			try
			{
				Task task = Task.Run(() =>
				{
					// The lambda assigns the captured response so it can still be read after the
					// task ends.
					response = p_Communicator.SendCommand(CommandIDs.CancelDatabasesUpdate, ResponseIDs.Standby_SuccessFail, payload).Result;
					// Success requires both a non-null reply and the Response1 ID; every other
					// outcome leaves success false.
					if (response != null && response.ResponseID.Equals(ResponseIDs.Response1))
					{
						success = true;
					}
				});

				// IsCompleted is polled while DoEvents keeps the window responsive, which also
				// lets other UI events, including another click, run before this handler
				// continues.
				while (!task.IsCompleted)
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuCancelUpdateDatabases_Click_x");
			}

			// The wait loop has already finished here, so success and response reflect the
			// finished task; if the task faulted, success stays false.
			if (success)
			{
				Global.LogEvent(GetType(), "Signaled cancel update databases successfully: " + response.Info, false, false, false, "p_MenuCancelUpdateDatabases_Click_x");
			}
			else
			{
				// A non-null response here means the backend answered with a non-success ID.
				if (response != null)
				{
					// As in the other handlers, a failure reply here is read as a ServiceResponse.
					ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info);
					Global.LogEvent(GetType(), $"Unable to send the cancel update databases signal: {serviceResponse.Status}", false, false, false, "p_MenuCancelUpdateDatabases_Click_x");
				}
				else
				{
					// The only error the list can hold in this method is this one, added when no
					// reply object was obtained.
					errors.Add(new ServerError(StatusCodes.Null_Response, "Response is null"));
				}

				foreach (ServerError error in errors)
				{
					Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}", false, false, false, "p_MenuCancelUpdateDatabases_Click_x");
				}

				// Both failure paths, a failure reply and a null reply, end with the system
				// asterisk sound.
				SystemSounds.Asterisk.Play();
			}
		}


		/// <summary>
		/// Lets the user pick one existing .exe file and asks the backend to exclude it from
		/// antivirus checks, refreshing the exclusion list on success.
		/// </summary>
		private void p_MenuAddExclusionFile_debug_Click(object sender, EventArgs e)
		{
			try
			{
				using (var dialog = new System.Windows.Forms.OpenFileDialog())
				{
					dialog.AddExtension = true;
					dialog.AutoUpgradeEnabled = true;
					dialog.CheckFileExists = true;
					// Only .exe files are offered, and CheckFileExists rejects names that do not
					// exist.
					dialog.Filter = "Applications (*.exe)|*.exe";
					dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
					dialog.Multiselect = false;
					dialog.ShowHelp = false;
					dialog.Title = "Add File Exclusion";
					// Passing this as owner makes the dialog modal to this control's window;
					// cancelling it sends no command.
					if (dialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
					{
						// The path is copied into a local so the lambda does not read the dialog
						// after it closes.
						string path = dialog.FileName;

						Task task = Task.Run(() =>
						{
							Command command = p_Communicator.SendCommand(CommandIDs.AddExclusion, ResponseIDs.Standby_SuccessFail, path).Result;
							if (command != null)
							{
								ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
								AVM_Status_Code status = serviceResponse.Status;
								if (command.ResponseID.Equals(ResponseIDs.Response1))
								{
									debug_Add_AV_Alert($"{path} is now excluded, code {status}", AlertSeverity.Antivirus);
									// After a successful add, GetExclusions(0) is called from the
									// pool thread to reload the exclusions.
									GetExclusions(0);
								}
								else
								{
									debug_Add_AV_Alert($"Unable to exclude {path}, code: {status}", AlertSeverity.Antivirus);
								}
							}
							else
							{
								Global.LogEvent(GetType(), $"AddExclusion command failed, something went wrong", false, false, false, "p_MenuAddExclusionFile_debug_Click");
								debug_Add_AV_Alert("AddExclusion command failed, something went wrong", AlertSeverity.Antivirus);
							}
						});

						// The loop waits inside the using block, so the dialog is disposed only
						// after the command finishes.
						while (!task.IsCompleted)
						{
							System.Windows.Forms.Application.DoEvents();
						}
					}
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuAddExclusionFile_debug_Click");
			}
		}


		/// <summary>
		/// Lets the user pick a folder and asks the backend to exclude it, refreshing the exclusion
		/// list on success.
		/// </summary>
		private void p_MenuAddExclusionFolder_debug_Click(object sender, EventArgs e)
		{
			try
			{
				using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
				{
					dialog.Description = "Add Folder Exclusion";
					dialog.RootFolder = Environment.SpecialFolder.MyComputer;
					dialog.ShowNewFolderButton = false;
					if (dialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
					{
						// A trailing backslash is appended to the folder path, so C:\Tools is sent
						// as C:\Tools\.
						string path = dialog.SelectedPath + "\\";

						Task task = Task.Run(() =>
						{
							Command command = p_Communicator.SendCommand(CommandIDs.AddExclusion, ResponseIDs.Standby_SuccessFail, path).Result;
							if (command != null)
							{
								ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
								AVM_Status_Code status = serviceResponse.Status;
								if (command.ResponseID.Equals(ResponseIDs.Response1))
								{
									debug_Add_AV_Alert($"{path} is now excluded, code {status}", AlertSeverity.Antivirus);
									GetExclusions(0);
								}
								else
								{
									debug_Add_AV_Alert($"Unable to exclude {path}, code: {status}", AlertSeverity.Antivirus);
								}
							}
							else
							{
								Global.LogEvent(GetType(), $"AddExclusion command failed, something went wrong", false, false, false, "p_MenuAddExclusionFolder_debug_Click");
								debug_Add_AV_Alert("AddExclusion command failed, something went wrong", AlertSeverity.Antivirus);
							}
						});

						while (!task.IsCompleted)
						{
							System.Windows.Forms.Application.DoEvents();
						}
					}
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuAddExclusionFolder_debug_Click");
			}
		}


		/// <summary>
		/// Lets the user pick one existing .exe file and asks the backend to drop its exclusion.
		/// </summary>
		private void p_MenuRemoveExclusionFile_debug_Click(object sender, EventArgs e)
		{
			try
			{
				using (var dialog = new System.Windows.Forms.OpenFileDialog())
				{
					dialog.AddExtension = true;
					dialog.AutoUpgradeEnabled = true;
					dialog.CheckFileExists = true;
					dialog.Filter = "Applications (*.exe)|*.exe";
					dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
					dialog.Multiselect = false;
					dialog.ShowHelp = false;
					dialog.Title = "Remove File Exclusion";
					if (dialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
					{
						string path = dialog.FileName;

						Task task = Task.Run(() =>
						{
							Command command = p_Communicator.SendCommand(CommandIDs.RemoveExclusion, ResponseIDs.Standby_SuccessFail, path).Result;
							if (command != null)
							{
								ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
								AVM_Status_Code status = serviceResponse.Status;
								if (command.ResponseID.Equals(ResponseIDs.Response1))
								{
									// On success this handler posts an alert but does not call
									// GetExclusions.
									debug_Add_AV_Alert($"{path} is now not excluded, code {status}", AlertSeverity.Antivirus);
								}
								else
								{
									debug_Add_AV_Alert($"Unable to remove exclusion on {path}, code: {status}", AlertSeverity.Antivirus);
								}
							}
							else
							{
								Global.LogEvent(GetType(), $"RemoveExclusion command failed, something went wrong", false, false, false, "p_MenuRemoveExclusionFile_debug_Click");
								debug_Add_AV_Alert("RemoveExclusion command failed, something went wrong", AlertSeverity.Antivirus);
							}
						});

						while (!task.IsCompleted)
						{
							System.Windows.Forms.Application.DoEvents();
						}
					}
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuRemoveExclusionFile_debug_Click");
			}
		}


		/// <summary>
		/// Lets the user pick a folder and asks the backend to drop its exclusion.
		/// </summary>
		private void p_MenuRemoveExclusionFolder_debug_Click(object sender, EventArgs e)
		{
			try
			{
				using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
				{
					dialog.Description = "Remove Folder Exclusion";
					dialog.RootFolder = Environment.SpecialFolder.MyComputer;
					dialog.ShowNewFolderButton = false;
					if (dialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
					{
						// The trailing backslash gives the same path shape the add-folder handler
						// sends, so D:\Data becomes D:\Data\.
						string path = dialog.SelectedPath + "\\";

						Task task = Task.Run(() =>
						{
							Command command = p_Communicator.SendCommand(CommandIDs.RemoveExclusion, ResponseIDs.Standby_SuccessFail, path).Result;
							if (command != null)
							{
								ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
								AVM_Status_Code status = serviceResponse.Status;
								if (command.ResponseID.Equals(ResponseIDs.Response1))
								{
									debug_Add_AV_Alert($"{path} is now not excluded, code {status}", AlertSeverity.Antivirus);
								}
								else
								{
									debug_Add_AV_Alert($"Unable to remove exclusion on {path}, code: {status}", AlertSeverity.Antivirus);
								}
							}
							else
							{
								Global.LogEvent(GetType(), $"RemoveExclusion command failed, something went wrong", false, false, false, "p_MenuRemoveExclusionFolder_debug_Click");
								debug_Add_AV_Alert("RemoveExclusion command failed, something went wrong", AlertSeverity.Antivirus);
							}
						});

						while (!task.IsCompleted)
						{
							System.Windows.Forms.Application.DoEvents();
						}
					}
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuRemoveExclusionFolder_debug_Click");
			}
		}


		/// <summary>
		/// Asks the backend to scan the critical areas, telling an already running scan apart from
		/// other failures.
		/// </summary>
		private void p_MenuScanCriticalArea_Click(object sender, EventArgs e)
		{
			try
			{
				Task task = Task.Run(() =>
				{
					string payload = "";
					// This call passes 1800 as an extra fourth argument to SendCommand, which the
					// three-argument calls here omit.
					Command command = p_Communicator.SendCommand(CommandIDs.ScanCriticalArea, ResponseIDs.Standby_SuccessFail, payload, 1800).Result;
					if (command != null)
					{
						ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
						AVM_Status_Code status = serviceResponse.Status;

						// The already-launched status is checked only when the reply ID is not
						// Response1, so it is reported as its own failure case.
						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							Global.LogEvent(GetType(), $"Launched critical area scan successfully: {status}", false, false, false, "p_MenuScanCriticalArea_Click");
							debug_Add_AV_Alert($"Critical area scan launched successfully with code {status}", AlertSeverity.Antivirus);
						}
						else if (status.Equals(AVM_Status_Code.Critical_Areas_Scan_Already_Launched))
						{
							Global.LogEvent(GetType(), $"Critical areas scan already launched: {status}", false, false, false, "p_MenuScanCriticalArea_Click");
							debug_Add_AV_Alert($"Critical areas scan already launched: {status}", AlertSeverity.Antivirus);
						}
						else
						{
							Global.LogEvent(GetType(), $"Unable to launch critical area scan: {status}", false, false, false, "p_MenuScanCriticalArea_Click");
							debug_Add_AV_Alert($"Unable to launch critical area scan with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						Global.LogEvent(GetType(), $"ScanCriticalArea command failed, something went wrong", false, false, false, "p_MenuScanCriticalArea_Click");
						debug_Add_AV_Alert("ScanCriticalArea command failed", AlertSeverity.Antivirus);
					}
				});

				while (!task.IsCompleted)
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuScanCriticalArea_Click");
			}
		}


		/// <summary>
		/// Asks the backend to start a full file system scan and reports whether it started or was
		/// already running.
		/// </summary>
		private void p_MenuScanFileSystem_Click(object sender, EventArgs e)
		{
			try
			{
				Task task = Task.Run(() =>
				{
					string payload = "";
					// This call passes 20 as the extra fourth argument to SendCommand.
					Command command = p_Communicator.SendCommand(CommandIDs.FullSystemScan, ResponseIDs.Standby_SuccessFail, payload, 20).Result;
					if (command != null)
					{
						ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
						AVM_Status_Code status = serviceResponse.Status;

						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							// Only two success statuses are handled; any other status on a
							// Response1 reply produces neither a log line nor an alert.
							switch (status)
							{
								case AVM_Status_Code.System_Scan_Success:
								{
									Global.LogEvent(GetType(), $"Started scanning file system successfully: {status}", false, false, false, "p_MenuScanFileSystem_Click");
									debug_Add_AV_Alert($"Started scanning file system successfully with code {status}", AlertSeverity.Antivirus);
									break;
								}
								case AVM_Status_Code.System_Scan_Already_Launched:
								{
									Global.LogEvent(GetType(), $"File system scanning already progressing: {status}", false, false, false, "p_MenuScanFileSystem_Click");
									debug_Add_AV_Alert("File system scanning already launched", AlertSeverity.Antivirus);
									break;
								}
							}
						}
						else
						{
							Global.LogEvent(GetType(), $"Unable to start scanning file system: {status}", false, false, false, "p_MenuScanFileSystem_Click");
							debug_Add_AV_Alert($"Unable to start scanning file system with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						Global.LogEvent(GetType(), $"FullSystemScan command failed, something went wrong", false, false, false, "p_MenuScanFileSystem_Click");
						debug_Add_AV_Alert("FullSystemScan command failed", AlertSeverity.Antivirus);
					}
				});

				while (!task.IsCompleted)
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuScanFileSystem_Click");
			}
		}


		/// <summary>
		/// Asks the backend to cancel a running full file system scan and waits, pumping UI
		/// messages, until the reply is reported.
		/// </summary>
		private void p_MenuCancelScanFileSystem_Click(object sender, EventArgs e)
		{
			try
			{
				Task task = Task.Run(() =>
				{
					string payload = "";
					// The cancel uses the three-argument SendCommand form, unlike the scan start
					// above.
					Command command = p_Communicator.SendCommand(CommandIDs.CancelFullScan, ResponseIDs.Standby_SuccessFail, payload).Result;
					if (command != null)
					{
						ServiceResponse<AVM_Status_Code, string> serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
						AVM_Status_Code status = serviceResponse.Status;
						if (command.ResponseID.Equals(ResponseIDs.Response1))
						{
							Global.LogEvent(GetType(), $"Cancelled scan file system successfully: {status}", false, false, false, "p_MenuCancelScanFileSystem_Click");
							debug_Add_AV_Alert($"Cancelled file system scan successfully with code {status}", AlertSeverity.Antivirus);
						}
						else
						{
							Global.LogEvent(GetType(), $"Unable to cancel file system scan: {status}", false, false, false, "p_MenuCancelScanFileSystem_Click");
							debug_Add_AV_Alert($"Unable to cancel file system scan with code {status}", AlertSeverity.Antivirus);
						}
					}
					else
					{
						Global.LogEvent(GetType(), $"CancelFullScan command failed, something went wrong", false, false, false, "p_MenuCancelScanFileSystem_Click");
						debug_Add_AV_Alert("CancelFullScan command failed", AlertSeverity.Antivirus);
					}
				});

				while (!task.IsCompleted)
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}
			catch (Exception exception)
			{
				Global.LogEvent(GetType(), exception, false, true, true, "p_MenuCancelScanFileSystem_Click");
			}
		}
	}
}
