using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Frontend;
using RensaRix.Shared;
using SolnoTia.Backend;
using Xunit;

namespace RensaRix.Tests
{
	[Collection("Communicator")]
	public class ServiceTests
	{
		// Each Communicator keeps pool threads for its rollers while its process lives. The programs make one, this
		// process one a test, so the pool gets threads for them all at once instead of adding them slowly while a
		// command waits.
		static ServiceTests()
		{
			ThreadPool.SetMinThreads(100, 100);
		}

		internal static Process StartService(string arguments = "")
		{
			string service = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelneDor.exe");
			return Process.Start(new ProcessStartInfo("mono", "\"" + service + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
		}

		// Kills the service once both ends have taken their receipts off the link: a receipt left behind is read by the
		// next sender on that side as the answer to its first message, and that sender sends no more.
		internal static void StopService(Process service)
		{
			byte[] receipt = new byte[32];
			for (int wait = 0; wait < 100; wait++)
			{
				using (FileStream ui = new FileStream(CrossProcessMutex.SharedPath(@"Global\UI-ServiceAck"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				using (FileStream own = new FileStream(CrossProcessMutex.SharedPath(@"Global\Service-UIAck"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				{
					ui.Read(receipt, 0, 16);
					own.Read(receipt, 16, 16);
				}
				if (Array.TrueForAll(receipt, b => b == 0))
				{
					break;
				}
				Thread.Sleep(100);
			}
			service.Kill();
			service.WaitForExit();
		}

		// The UI's own end of the link (SolnoTia's Communicator, with the UI's names), in this process, talks to
		// BelneDor.exe in another; settings saved before a restart of the service come back after it.
		[Fact]
		public void ServiceAnswersAcrossProcessesAndKeepsSettings()
		{
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelneDor.settings.json"));
			Communicator ui = new Communicator("UI-Service", "Service-UI");
			ui.StartComms();
			Process service = StartService();
			try
			{
				string log = Path.Combine(Path.GetTempPath(), "RensaRix.Tests.service.txt");
				Command reply = ui.SendCommand(CommandIDs.LogFile, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(new LogFileInfo(Path.GetTempPath(), log)), 20).Result;
				Assert.Equal(ResponseIDs.Response1, reply.ResponseID);
				Assert.Equal(log, JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, string>>(reply.Info).Data);

				Addons addons = new Addons(true, false, true, false, false, true, false, "*.iso");
				reply = ui.SendCommand(CommandIDs.SaveAddons, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(addons), 20).Result;
				Assert.Equal(ResponseIDs.Response1, reply.ResponseID);
				StopService(service);

				service = StartService();
				Addons uiCopy = new Addons(false, false, false, false, false, false, false, "");
				reply = ui.SendCommand(CommandIDs.LoadAddons, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(uiCopy), 20).Result;
				ServiceResponse<StatusCodes, Addons> loaded = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, Addons>>(reply.Info);
				Assert.Equal(StatusCodes.Load_Addons_Success, loaded.Status);
				Assert.Equal(JsonConvert.SerializeObject(addons), JsonConvert.SerializeObject(loaded.Data));
			}
			finally
			{
				StopService(service);
				ui.StopComms();
			}
		}

		// A command that fails in the service is logged as an error with its stack: the service stores it as an event
		// with the error-report API (the backend stand-in) and hands the UI its id as FatalError, the crash-report form's
		// command. Another error within the hour is not reported.
		[Fact]
		public void ServiceErrorReachesTheUIAsFatalError()
		{
			string received = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
			global::Backend.Program standIn = AccountFixture.StartStandIn(received, out string url);
			BlockingCollection<Command> pushed = new BlockingCollection<Command>();
			Communicator ui = new Communicator("UI-Service", "Service-UI");
			ui.CommandReceived += command =>
			{
				pushed.Add(command);
				ui.SendResponse(command, ResponseIDs.Response1, command.Info);
				return Task.Delay(0);
			};
			ui.StartComms();
			Process service = StartService("EventURL=" + url + "api/1/store/");
			try
			{
				for (int i = 0; i < 2; i++)
				{
					Command reply = ui.SendCommand(CommandIDs.TurnOnVPN, ResponseIDs.Standby_SuccessFail, "not a connection", 20).Result;
					Assert.Equal(ResponseIDs.Response2, reply.ResponseID);
				}
				Assert.True(pushed.TryTake(out Command fatal, 20000));
				Assert.Equal(CommandIDs.FatalError, fatal.CommandID);
				JObject stored = AccountFixture.Kept(received, "event").Single();
				Assert.Equal("fatal", (string)stored["level"]);
				SentryDetails details = JsonConvert.DeserializeObject<SentryDetails>(fatal.Info);
				Assert.Equal((string)stored["id"], details.EventID);
				Assert.StartsWith("JsonReaderException", details.Data);
				Assert.False(pushed.TryTake(out fatal, 2000));
			}
			finally
			{
				StopService(service);
				ui.StopComms();
				standIn.Stop();
			}
		}

		// The debug menu's switch chooses the backend: "dev" sends the requests to the staging address, "com" back to the
		// production one. Its "Log Properties" writes the signed-in session's token as hidden.
		[Fact]
		public void StagingSwitchChoosesTheBackendAndTheLogHidesTheToken()
		{
			string production = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
			string staging = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
			global::Backend.Program productionStandIn = AccountFixture.StartStandIn(production, out string productionURL);
			global::Backend.Program stagingStandIn = AccountFixture.StartStandIn(staging, out string stagingURL);
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelneDor.settings.json"));
			Communicator ui = new Communicator("UI-Service", "Service-UI");
			ui.StartComms();
			Process service = StartService($"BackendURL={productionURL}graphql StagingBackendURL={stagingURL}graphql");
			try
			{
				foreach (string server in new[] { "dev", "com" })
				{
					Assert.Equal(ResponseIDs.Response1, ui.SendCommand(CommandIDs.SwitchStagingProduction, ResponseIDs.Standby_OK, server, 20).Result.ResponseID);
					Assert.Equal(ResponseIDs.Response1, ui.SendCommand(CommandIDs.ForgotPassword, ResponseIDs.Standby_SuccessFail, "alice@example.com", 20).Result.ResponseID);
				}
				Assert.Single(AccountFixture.Kept(staging, "email"));
				Assert.Single(AccountFixture.Kept(production, "email"));

				Credentials credentials = new Credentials { username = "alice@example.com", password = "alice-pass-1" };
				Assert.Equal(ResponseIDs.Response1, ui.SendCommand(CommandIDs.Login, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(credentials), 20).Result.ResponseID);
				string log = Path.Combine(Path.GetTempPath(), "RensaRix.Tests.properties.txt");
				File.Delete(log);
				ui.SendCommand(CommandIDs.LogFile, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(new LogFileInfo(Path.GetTempPath(), log)), 20).Wait();
				ui.SendCommand(CommandIDs.LogProperties, ResponseIDs.Standby_OK, string.Empty, 20).Wait();
				Assert.Contains("Settings.Default.AuthToken [hidden]", File.ReadAllText(log));
			}
			finally
			{
				StopService(service);
				ui.StopComms();
				productionStandIn.Stop();
				stagingStandIn.Stop();
			}
		}

		// With a newer version in the backend's data, CheckAppUpdates downloads its setup into the log folder, and the
		// launcher's "Update Now" (WM_USER 300; 1 for a newer build) starts that file with "/update 1 /S".
		[Fact]
		public void UpdateNowStartsTheDownloadedSetup()
		{
			string data = Path.Combine(Path.GetTempPath(), "RensaRix.Tests.update");
			Directory.CreateDirectory(Path.Combine(data, "download"));
			JObject backend = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
			backend["apps"]["STABLE"]["version"] = "0.0.1";
			File.WriteAllText(Path.Combine(data, "data.json"), backend.ToString());
			File.Copy(Path.Combine(LauncherTests.Install, "..", "stubs", "Backend", "bin", "download", "RensaRixSetup.exe"), Path.Combine(data, "download", "RensaRixSetup.exe"), true);
			string setup = Path.Combine(Platform.LogFolder, "RensaRixSetup.exe");
			string started = Path.Combine(Platform.LogFolder, "RensaRixSetup.started.txt");
			File.Delete(setup);
			File.Delete(started);
			global::Backend.Program standIn = AccountFixture.StartStandIn(Path.Combine(data, "received.jsonl"), out string url, Path.Combine(data, "data.json"));
			Communicator ui = new Communicator("UI-Service", "Service-UI");
			ui.StartComms();
			Process service = StartService("BackendURL=" + url + "graphql");
			try
			{
				Command reply = ui.SendCommand(CommandIDs.CheckAppUpdates, ResponseIDs.Standby_SuccessFail, "STABLE", 20).Result;
				Assert.Equal("0.0.1", JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AppQL>>(reply.Info).Data.Version);
				Assert.True(File.Exists(setup));

				Thread launcher = new Thread(() =>
				{
					using (FormMain form = new FormMain(false, 0, IntPtr.Zero))
					{
						Win32.SendMessage(form.Handle, Win32.WM_USER, (IntPtr)300, (IntPtr)1);
					}
				});
				launcher.SetApartmentState(ApartmentState.STA);
				launcher.Start();
				launcher.Join();
				for (int wait = 0; wait < 100 && !File.Exists(started); wait++)
				{
					Thread.Sleep(100);
				}
				Assert.Equal(setup + " /update 1 /S", File.ReadAllText(started).Trim());
			}
			finally
			{
				StopService(service);
				ui.StopComms();
				standIn.Stop();
			}
		}

		// "Open on Startup" saved on puts the launcher into the machine's Run key, whose value the uninstaller deletes;
		// saved off, the value goes.
		[Fact]
		public void OpenOnStartupSetsTheRunValue()
		{
			Communicator ui = new Communicator("UI-Service", "Service-UI");
			ui.StartComms();
			Process service = StartService();
			try
			{
				foreach (bool open in new[] { true, false })
				{
					Command reply = ui.SendCommand(CommandIDs.SaveAppSettings, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(new AppSettings(true, true, open, true)), 20).Result;
					Assert.Equal(ResponseIDs.Response1, reply.ResponseID);
					using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
					{
						Assert.Equal(open ? "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RensaRix.exe") + "\"" : null, run.GetValue("RensaRix"));
					}
				}
			}
			finally
			{
				StopService(service);
				ui.StopComms();
			}
		}
	}
}
