using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelneDor.Backend;
using Newtonsoft.Json;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using Xunit;

namespace RensaRix.Tests
{
	/// <summary>
	/// BelneDor.exe with the antivirus on: the UI names a temporary install folder whose av/bin holds the engine
	/// stand-in, so the engine's bases, quarantine and update folder are the test's own.
	/// </summary>
	public sealed class AVFixture : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "RensaRixAV" + Guid.NewGuid().ToString("N"));
		public readonly Communicator UI = new Communicator("UI-Service", "Service-UI");
		public readonly List<Command> Pushes = new List<Command>();
		private readonly Process p_Service;

		public AVFixture()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "av", "bin"));
			File.Copy(Path.Combine(LauncherTests.Install, "av", "bin", "kave8.dll"), Path.Combine(Folder, "av", "bin", "kave8.dll"));
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelneDor.settings.json"));
			UI.CommandReceived += command =>
			{
				lock (Pushes)
				{
					Pushes.Add(command);
				}
				return Task.Delay(0);
			};
			UI.StartComms();
			p_Service = ServiceTests.StartService();
			Send<string>(CommandIDs.LogFile, JsonConvert.SerializeObject(new LogFileInfo(Folder, Path.Combine(Folder, "log.txt"))));
			Assert.Equal(AVM_Status_Code.Init_Success, Send<string>(CommandIDs.InitializeAV, "true").Status);
		}

		public ServiceResponse<AVM_Status_Code, T> Send<T>(CommandIDs commandID, string info, bool success = true)
		{
			Command reply = UI.SendCommand(commandID, ResponseIDs.Standby_SuccessFail, info, 20).Result;
			Assert.Equal(success ? ResponseIDs.Response1 : ResponseIDs.Response2, reply.ResponseID);
			return JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, T>>(reply.Info);
		}

		/// <summary>
		/// The status the service pushed next with that command id.
		/// </summary>
		public AVM_Status_Code Pushed(CommandIDs commandID)
		{
			for (int i = 0; i < 100; i++, Thread.Sleep(100))
			{
				lock (Pushes)
				{
					Command push = Pushes.FirstOrDefault(command => command.CommandID == commandID);
					if (push != null)
					{
						Pushes.Remove(push);
						return JsonConvert.DeserializeObject<AVM_Status_Code>(push.Info);
					}
				}
			}
			throw new TimeoutException(commandID.ToString());
		}

		/// <summary>
		/// A new file in a new folder of the test's; the EICAR test string is built at run time.
		/// </summary>
		public string NewFile(string name, bool eicar)
		{
			string path = Path.Combine(Folder, "files", Guid.NewGuid().ToString("N"), name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, eicar ? string.Concat(EngineTests.EicarHead, EngineTests.EicarTail) : "a clean file");
			return path;
		}

		public void Dispose()
		{
			ServiceTests.StopService(p_Service);
			UI.StopComms();
			Directory.Delete(Folder, true);
		}
	}

	[Collection("Communicator")]
	public class AVTests : IClassFixture<AVFixture>
	{
		private readonly AVFixture p_AV;

		public AVTests(AVFixture fixture)
		{
			p_AV = fixture;
		}

		// Off: scans are refused and a second turn-off says so; on again: scans are answered.
		[Fact]
		public void AntivirusTurnsOffAndOn()
		{
			string clean = p_AV.NewFile("clean.txt", false);
			Assert.Equal(AVM_Status_Code.Turn_Off_Success, p_AV.Send<string>(CommandIDs.TurnOffAV, "false").Status);
			Assert.Equal(AVM_Status_Code.AV_Module_Not_Initialized, p_AV.Send<string>(CommandIDs.ScanFile, clean, false).Status);
			Assert.Equal(AVM_Status_Code.AV_Already_Off, p_AV.Send<string>(CommandIDs.TurnOffAV, "false", false).Status);
			Assert.Equal(AVM_Status_Code.Init_Success, p_AV.Send<string>(CommandIDs.InitializeAV, "true").Status);
			Assert.True(p_AV.Send<Dictionary<string, bool>>(CommandIDs.CheckAVHealthStatus, "").Data["Engine Initialized"]);
			Assert.Equal(AVM_Status_Code.Good_File, p_AV.Send<string>(CommandIDs.ScanFile, clean).Status);
		}

		// A clean file is good; the EICAR file is quarantined and listed among the terminated threats; a missing path
		// fails and is listed among the failed scans.
		[Fact]
		public void ScanFileTellsCleanInfectedAndMissing()
		{
			string eicar = p_AV.NewFile("eicar.com", true);
			Assert.Equal(AVM_Status_Code.Good_File, p_AV.Send<string>(CommandIDs.ScanFile, p_AV.NewFile("clean.txt", false)).Status);
			Assert.Equal(AVM_Status_Code.File_Disinfected, p_AV.Send<string>(CommandIDs.ScanFile, eicar).Status);
			Assert.False(File.Exists(eicar));
			ThreatInfo threat = p_AV.Send<LinkedList<ThreatInfo>>(CommandIDs.TerminatedThreatInfo, "").Data.Single(t => t.path == eicar);
			Assert.Equal("EICAR-Test-File", threat.name);
			Assert.Equal("Quarantined", threat.termination_type);

			string missing = Path.Combine(p_AV.Folder, "missing.txt");
			Assert.Equal(AVM_Status_Code.Nonscanned_File, p_AV.Send<string>(CommandIDs.ScanFile, missing, false).Status);
			Assert.Equal(ScanFailCode.MISSING_FILE, p_AV.Send<LinkedList<FailedScan>>(CommandIDs.GetFailedScanInfo, "Empty").Data.Single().fail_code);
		}

		// The UI sends the folder with a '\' at its end; the answer holds each file's status.
		[Fact]
		public void FolderScanFindsTheThreatAmongItsFiles()
		{
			string eicar = p_AV.NewFile("eicar.com", true), folder = Path.GetDirectoryName(eicar), clean = Path.Combine(folder, "clean.txt");
			File.WriteAllText(clean, "a clean file");
			ServiceResponse<AVM_Status_Code, List<KeyValuePair<string, AVM_Status_Code>>> reply =
				p_AV.Send<List<KeyValuePair<string, AVM_Status_Code>>>(CommandIDs.ScanFolder, folder + "\\");
			Assert.Equal(AVM_Status_Code.File_Disinfected, reply.Status);
			Assert.Equal(AVM_Status_Code.File_Disinfected, reply.Data.Single(file => file.Key == eicar).Value);
			Assert.Equal(AVM_Status_Code.Good_File, reply.Data.Single(file => file.Key == clean).Value);
		}

		// A file in an excluded folder is skipped and stays; once the exclusion is removed it is quarantined.
		[Fact]
		public void ScanSkipsAnExcludedFolder()
		{
			string eicar = p_AV.NewFile("eicar.com", true), folder = Path.GetDirectoryName(eicar);
			Assert.Equal(AVM_Status_Code.Exclusion_Add_Success, p_AV.Send<string>(CommandIDs.AddExclusion, folder).Status);
			Assert.Contains(folder, p_AV.Send<List<string>>(CommandIDs.GetExclusions, "").Data);
			Assert.Equal(AVM_Status_Code.Skipped_File, p_AV.Send<string>(CommandIDs.ScanFile, eicar).Status);
			Assert.True(File.Exists(eicar));
			Assert.Equal(AVM_Status_Code.Exclusion_Remove_Success, p_AV.Send<string>(CommandIDs.RemoveExclusion, folder).Status);
			Assert.Equal(AVM_Status_Code.File_Disinfected, p_AV.Send<string>(CommandIDs.ScanFile, eicar).Status);
		}

		// The quarantined file restores to its path, is still a threat when rescanned, and goes when deleted.
		[Fact]
		public void QuarantinedFileRestoresAndDeletes()
		{
			string eicar = p_AV.NewFile("eicar.com", true);
			p_AV.Send<string>(CommandIDs.ScanFile, eicar);
			string id = p_AV.Send<BackupInfo>(CommandIDs.GetBackupInfo, "").Data.object_info_list.Single(o => o.qb_object_info.objectPath == eicar).id.ToString();
			Assert.Equal(eicar, p_AV.Send<string>(CommandIDs.RestoreBackupObject, id).Data);
			Assert.True(File.Exists(eicar));

			p_AV.Send<string>(CommandIDs.ScanFile, eicar);
			id = p_AV.Send<BackupInfo>(CommandIDs.GetBackupInfo, "").Data.object_info_list.Single(o => o.qb_object_info.objectPath == eicar).id.ToString();
			Assert.Equal(AVM_Status_Code.Bad_File, p_AV.Send<string>(CommandIDs.RescanBackupObject, id).Status);
			Assert.Equal(AVM_Status_Code.Request_Success, p_AV.Send<string>(CommandIDs.DeleteBackupObject, id).Status);
			Assert.DoesNotContain(p_AV.Send<BackupInfo>(CommandIDs.GetBackupInfo, "").Data.object_info_list, o => o.id.ToString() == id);
			Assert.Equal(AVM_Status_Code.Unknown_Error, p_AV.Send<string>(CommandIDs.RestoreBackupObject, id, false).Status);
		}

		// A host on the deny-list (av/bases/urls.deny), or a subdomain of it, is bad; another is good.
		[Fact]
		public void URLReputationFollowsTheDenyList()
		{
			File.WriteAllText(Path.Combine(p_AV.Folder, "av", "bases", "urls.deny"), "# hosts\nlisted.example\n");
			Assert.Equal(AVM_Status_Code.Bad_URL, p_AV.Send<string>(CommandIDs.CheckURLReputation, "http://www.listed.example/page").Status);
			Assert.Equal(AVM_Status_Code.Good_URL, p_AV.Send<string>(CommandIDs.CheckURLReputation, "https://unlisted.example/").Status);
		}

		// Without av/updates the engine cannot download; with it the update copies its files into the bases.
		[Fact]
		public void DatabasesUpdateNeedsTheUpdateFolder()
		{
			Assert.Equal(AVM_Status_Code.Databases_Update_Launched, p_AV.Send<string>(CommandIDs.UpdateDatabases, "").Status);
			Assert.Equal(AVM_Status_Code.Databases_Update_Failed, p_AV.Pushed(CommandIDs.DatabasesUpdateCompleted));

			Directory.CreateDirectory(Path.Combine(p_AV.Folder, "av", "updates"));
			File.WriteAllText(Path.Combine(p_AV.Folder, "av", "updates", "base001.avc"), "base");
			Assert.Equal(AVM_Status_Code.Databases_Update_Launched, p_AV.Send<string>(CommandIDs.UpdateDatabases, "").Status);
			Assert.Equal(AVM_Status_Code.Databases_Update_Success, p_AV.Pushed(CommandIDs.DatabasesUpdateCompleted));
			Assert.True(File.Exists(Path.Combine(p_AV.Folder, "av", "bases", "base001.avc")));
		}
	}
}
