/*
 * Uninstalls the application and its components as a Windows Forms program whose Main follows a
 * fixed sequence. It asks for confirmation unless /s or /silent is given, then stops processes and
 * services and runs UninstallAVComponents. After that it deletes files, shortcuts, registry
 * entries and temp data, and reports the gathered errors. The registry helpers open HKLM in the
 * view matching the OS bitness and turn any exception into false or an empty string, so Main
 * decides which failures become messages. UninstallAVComponents returns a nullable restart flag
 * that Main only tests for a value. Removal of the install folder itself, including uninst.exe, is
 * left to a script written in the temp data folder that also deletes itself and is started without
 * waiting.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Xml.Linq;
using RensaRix.Shared;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace uninst
{
	/// <summary>
	/// Holds the entry point and the helpers it calls; every member is static, so there is no
	/// instance state, only the locals of Main.
	/// </summary>
	internal static class Global
	{
		public const int CSIDL_COMMON_STARTMENU = 22;
		public const int CSIDL_COMMON_PROGRAMS = 23;

		/// <summary>
		/// Fills the caller's StringBuilder with the folder for the given CSIDL value; Main sizes
		/// that buffer at 260 characters before calling.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
		public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

		/// <summary>
		/// Picks the 64-bit framework folder on a 64-bit OS and the 32-bit one otherwise; both
		/// point at the v4.0.30319 installutil.exe.
		/// </summary>
		public static string InstallUtilPath
		{
			get
			{
				if (Environment.Is64BitOperatingSystem)
				{
					return Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Microsoft.NET\Framework64\v4.0.30319\installutil.exe";
				}
				return Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Microsoft.NET\Framework\v4.0.30319\installutil.exe";
			}
		}

		/// <summary>
		/// Always the 32-bit framework installutil.exe, whatever the OS bitness.
		/// </summary>
		public static string InstallUtilPath32
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Microsoft.NET\Framework\v4.0.30319\installutil.exe";
			}
		}

		/// <summary>
		/// Temp data folder shared by Main and UninstallAVComponents; on Windows it is the user's
		/// temp path with RensaRix appended, elsewhere a fixed shared folder.
		/// </summary>
		public static string LogFolder
		{
			get
			{
				if (Platform.IsWindows)
				{
					return Path.GetTempPath() + "RensaRix";
				}
				return "/usr/local/share/RensaRix";
			}
		}

		/// <summary>
		/// On a 64-bit OS this resolves to the System folder, otherwise to SystemX86, with
		/// netsh.exe appended.
		/// </summary>
		public static string NetshPath
		{
			get
			{
				if (Environment.Is64BitOperatingSystem)
				{
					return $"{Environment.GetFolderPath(Environment.SpecialFolder.System)}{Path.DirectorySeparatorChar}netsh.exe";
				}
				return $"{Environment.GetFolderPath(Environment.SpecialFolder.SystemX86)}{Path.DirectorySeparatorChar}netsh.exe";
			}
		}

		/// <summary>
		/// Windows Forms message boxes require a single-threaded apartment on the main thread.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			bool silent = false;
			// Stays null unless UninstallAVComponents finds its av folder or fails; Main only
			// checks HasValue, so true and false both lead to a restart prompt.
			bool? restart = null;
			// Set only from the restart prompt; it stays null in silent mode, and then the batch
			// script gets no shutdown line.
			bool? restartUserChoice = null;
			string restartMessage = Environment.NewLine + "Restart your computer to complete the uninstall.";
			StringBuilder sbProgramPath = new StringBuilder(260);
			if (Platform.IsWindows)
			{
				// The return value is not checked; on success the buffer holds the all-users
				// Programs folder of the Start menu.
				SHGetSpecialFolderPath(IntPtr.Zero, sbProgramPath, CSIDL_COMMON_PROGRAMS, false);
			}
			else
			{
				sbProgramPath.Append("/usr/share/applications");
			}

			// The empty item name reads the key's default value, the path of the installed main
			// executable; when it is missing, the uninstaller's own path is used, so the install
			// folder becomes the uninstaller's folder.
			string appPath = ReadRegKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\RensaRix.exe", "");
			if (String.IsNullOrEmpty(appPath))
			{
				appPath = Application.ExecutablePath;
			}
			DirectoryInfo parentFolder = Directory.GetParent(appPath);

			// Example: with the Programs folder P, this gives P followed by a separator and
			// RensaRix.
			string startMenuFolder = string.Format("{0}{1}RensaRix", sbProgramPath, Path.DirectorySeparatorChar);
			string[] coreLibraries = { "GraphQL.Client.Abstractions.dll", "GraphQL.Client.Abstractions.Websocket.dll", "GraphQL.Client.dll",
			"GraphQL.Client.Serializer.Newtonsoft.dll", "GraphQL.Primitives.dll", "kave8.NET.dll", "Microsoft.Win32.Primitives.dll", "netstandard.dll",
			"Newtonsoft.Json.dll", "System.Buffers.dll", "System.Numerics.Vectors.dll", "System.Reactive.dll", "System.Runtime.InteropServices.RuntimeInformation.dll",
			"System.Threading.Tasks.Extensions.dll", "System.ValueTuple.dll"};
			// Arguments are lowercased before comparison, so /S and /SILENT also switch to silent
			// mode; any other argument is ignored.
			foreach (var arg in args)
			{
				if (arg.ToLower().Equals("/s") || arg.ToLower().Equals("/silent"))
				{
					silent = true;
				}
			}

			if (!silent)
			{
				// Button2 is No, so pressing Enter without choosing cancels the uninstall.
				var confirmResult = MessageBox.Show(text: "Are you sure you want to completely remove RensaRix and all of its components?",
					caption: "RensaRix Uninstall",
					buttons: MessageBoxButtons.YesNo, icon: MessageBoxIcon.Question, defaultButton: MessageBoxDefaultButton.Button2);
				if (confirmResult.Equals(DialogResult.No))
				{
					return;
				}
			}

			// Collects messages for the final dialog only; in silent mode they are gathered but
			// never shown.
			List<string> errors = new List<string>();

			#region KILL PROCESSES

			// kill any running processes
			try
			{
				// The catch sits outside the loop, so the first Kill that throws abandons any
				// remaining matching processes and adds one message.
				foreach (var process in Platform.GetProcessesByName("RensaRix"))
				{
					process.Kill();
				}
			}
			catch
			{
				errors.Add("Unable to close RensaRix");
			}

			// uninstall A/V components
			restart = UninstallAVComponents(ref errors);

			// stop and delete services
			try
			{
				// The AV service is always unregistered with the 32-bit installutil, while
				// BelneDor uses the framework matching the OS bitness. Both paths are
				// built from the uninstaller's own folder, not from parentFolder.
				// installutil and Windows services exist only on Windows.
				if (Platform.IsWindows)
				{
					// wait is true, so installutil finishes unregistering before the leftover AV
					// processes are killed below.
					StartProcess($"{InstallUtilPath32}", $"/u \"{System.Windows.Forms.Application.StartupPath}{Path.DirectorySeparatorChar}RensaRixAV.exe\"", wait: true);
				}
			}
			catch
			{
				errors.Add("Unable to remove RensaRixAV Service");
			}

			// kill any lingering A/V processes
			try
			{
				foreach (var process in Platform.GetProcessesByName("RensaRixAV"))
				{
					process.Kill();
				}
			}
			catch
			{
				errors.Add("Unable to close RensaRixAV Service");
			}

			// stop and delete services
			try
			{
				// RensaRix Service
				ServiceController sc = new ServiceController()
				{
					ServiceName = "RensaRixService"
				};

				// Stop only sends the stop request and does not wait for the service to stop; a
				// missing service throws, and that is ignored without an error message.
				sc.Stop();
			}
			catch { }

			// Runs after the stop request so the service is unregistered once it has been asked to
			// stop.
			try
			{
				if (Platform.IsWindows)
				{
					StartProcess($"{InstallUtilPath}", $"/u \"{System.Windows.Forms.Application.StartupPath}{Path.DirectorySeparatorChar}BelneDor.exe\"", wait: true);
				}
			}
			catch
			{
				errors.Add("Unable to remove RensaRix Service");
			}

			try
			{
				foreach (var process in Platform.GetProcessesByName("BelneDor"))
				{
					process.Kill();
				}
			}
			catch
			{
				errors.Add("Unable to close RensaRix Service");
			}

			#endregion

			#region DELETE FILES

			// delete files in install folder
			DeleteFile(Path.Combine(parentFolder.FullName, "RensaRix.exe"));
			// DeleteFile returns true for a file that is absent, and the results of these calls
			// are ignored, so missing files never add errors.
			DeleteFile(Path.Combine(parentFolder.FullName, "BelneDor.exe"));
			DeleteFile(Path.Combine(parentFolder.FullName, "SolnoTia.dll"));
			DeleteFile(Path.Combine(parentFolder.FullName, "RensaRixAV.exe"));

			// Each library name is joined to the install folder with the platform separator.
			foreach (var coreLibrary in coreLibraries)
			{
				DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}{coreLibrary}");
			}

			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}RensaRix.exe.config");
			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}RensaRix.txt");

			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}RensaRixAV.InstallLog");
			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}RensaRixAV.InstallState");

			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}BelneDor.InstallLog");
			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}BelneDor.InstallState");

			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}InstallUtil.InstallLog");


			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}cert.pem");

			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}tunnel.dll");

			DeleteFile($"{parentFolder.FullName}{Path.DirectorySeparatorChar}wireguard.dll");
			// Unlike the fixed names above, a log that cannot be deleted is reported by file name.
			foreach (string log in Directory.GetFiles(parentFolder.FullName, "*.log"))
			{
				if (!DeleteFile(log))
				{
					errors.Add("Unable to delete file: " + Path.GetFileName(log));
				}
			}

			// delete start menu shortcuts
			DeleteFile(Path.Combine(startMenuFolder, Path.Combine(startMenuFolder, @"Uninstall.lnk")));
			// Only these two shortcuts report failure; a shortcut that does not exist counts as
			// deleted.
			if (!DeleteFile(Path.Combine(startMenuFolder, @"Uninstall RensaRix.lnk")))
			{
				errors.Add("Unable to delete start menu shortcut: Uninstall RensaRix.lnk");
			}
			if (!DeleteFile(Path.Combine(startMenuFolder, @"RensaRix.lnk")))
			{
				errors.Add("Unable to delete start menu shortcut: RensaRix.lnk");
			}
			// Removes the desktop shortcut for the current user and, on the next line, for all
			// users, ignoring results.
			DeleteFile(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), @"RensaRix.lnk"));
			DeleteFile(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory), @"RensaRix.lnk"));
			// The delete is not recursive, so anything still left in the Start menu folder makes
			// it fail and adds the message.
			if (!DeleteFolder(startMenuFolder))
			{
				errors.Add("Unable to delete start menu folder");
			}

			// delete folders
			DeleteFolder($"{parentFolder.FullName}{Path.DirectorySeparatorChar}bin", false);
			// Non-recursive, so bin and Config are removed only if they are already empty; results
			// are ignored.
			DeleteFolder($"{parentFolder.FullName}{Path.DirectorySeparatorChar}Config", false);
			#endregion

			#region DELETE REGKEYS
			// delete registry values
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\App Paths\RensaRix.exe", ""))
			{
				// The default value is removed first and the App Paths key for the executable
				// after it.
				errors.Add("Unable to delete registry value: RensaRix.exe");
			}
			if (!DeleteRegKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths", @"RensaRix.exe"))
			{
				errors.Add("Unable to delete registry key: RensaRix.exe");
			}

			// Each named value of the uninstall entry is removed separately; DeleteValue throws
			// for a value that is already gone, which makes the helper return false and adds a
			// message.
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\RensaRix", "DisplayName"))
			{
				errors.Add("Unable to delete registry value: DisplayName");
			}
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\RensaRix", "UninstallString"))
			{
				errors.Add("Unable to delete registry value: UninstallString");
			}
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\RensaRix", "DisplayIcon"))
			{
				errors.Add("Unable to delete registry value: DisplayIcon");
			}
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\RensaRix", "DisplayVersion"))
			{
				errors.Add("Unable to delete registry value: DisplayVersion");
			}
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\RensaRix", "URLInfoAbout"))
			{
				errors.Add("Unable to delete registry value: URLInfoAbout");
			}
			if (!DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\RensaRix", "Publisher"))
			{
				errors.Add("Unable to delete registry value: Publisher");
			}
			if (!DeleteRegKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", "RensaRix"))
			{
				errors.Add("Unable to delete registry key: RensaRix");
			}
			// Removes the startup entry under Run; its result is ignored.
			DeleteRegValue(@"Software\Microsoft\Windows\CurrentVersion\Run", "RensaRix");

			// delete shell extension key
			try
			{
				// Removes the context-menu entry for files here and for folders in the next block;
				// if a key cannot be opened or the entry is missing, the exception is swallowed.
				RegistryKey reg = Registry.ClassesRoot.OpenSubKey(@"*\shell", true);
				reg.DeleteSubKeyTree("Shred with RensaRix");
				reg.Close();
			}
			catch { }

			try
			{
				RegistryKey reg = Registry.ClassesRoot.OpenSubKey(@"Directory\shell", true);
				reg.DeleteSubKeyTree("Shred with RensaRix");
				reg.Close();
			}
			catch { }
			#endregion

			// The folder is created if needed because the GetFiles calls below and the script
			// written later both expect it to exist.
			string ltDataDir = LogFolder;
			try
			{
				if (!Directory.Exists(ltDataDir))
				{
					Directory.CreateDirectory(ltDataDir);
				}
			}
			catch
			{
				errors.Add("Unable to create temporary folder");
			}

			// Each pattern runs its own GetFiles after the earlier deletions, so a removed file is
			// not listed again; a locked RensaRix.log matches both *.log and RensaRix* and
			// produces two error lines.
			foreach (string reportFile in Directory.GetFiles(ltDataDir, "*.json"))
			{
				if (!DeleteFile(reportFile))
				{
					errors.Add("Unable to delete file: " + Path.GetFileName(reportFile));
				}
			}

			foreach (string logFile in Directory.GetFiles(ltDataDir, "*.log"))
			{
				if (!DeleteFile(logFile))
				{
					errors.Add("Unable to delete file: " + Path.GetFileName(logFile));
				}
			}

			foreach (string dataFile in Directory.GetFiles(ltDataDir, "RensaRix*"))
			{
				if (!DeleteFile(dataFile))
				{
					errors.Add("Unable to delete file: " + Path.GetFileName(dataFile));
				}
			}

			foreach (string dataFile in Directory.GetFiles(ltDataDir, "MemoryMap*"))
			{
				if (!DeleteFile(dataFile))
				{
					errors.Add("Unable to delete file: " + Path.GetFileName(dataFile));
				}
			}

			string localAppData = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			// The user data path may exist as a file or as a folder; both cases are tried, and
			// neither result is checked.
			string userDataPath = localAppData + Path.DirectorySeparatorChar + "RensaRix";
			if (File.Exists(userDataPath))
			{
				DeleteFile(userDataPath);
			}
			DeleteFolder(userDataPath, true);

			// Any exception from the dialogs or from the cleanup script is swallowed, so the
			// uninstaller always ends quietly.
			try
			{
				if (!silent)
				{
					if (errors.Count > 0)
					{
						// Each message is placed on its own line after the header sentence.
						var errorString = string.Empty;
						foreach (var err in errors)
						{
							errorString += Environment.NewLine + err;
						}

						if (restart.HasValue)
						{
							// Button labels are set and Register is called before Show; Yes leads
							// to restartUserChoice true, and any other result leads to false.
							MessageBoxManager.Yes = "Restart Now";
							MessageBoxManager.No = "Restart Later";
							MessageBoxManager.Register();
							var restartResult = MessageBox.Show(text: "RensaRix has been uninstalled, but there were some errors." + errorString + restartMessage,
								caption: "RensaRix Uninstall",
								buttons: MessageBoxButtons.YesNo, icon: MessageBoxIcon.Question, defaultButton: MessageBoxDefaultButton.Button2);

							if (restartResult.Equals(DialogResult.Yes))
							{
								restartUserChoice = true;
							}
							else
							{
								restartUserChoice = false;
							}
						}
						else
						{
							MessageBox.Show(text: "RensaRix has been uninstalled, but there were some errors." + errorString,
							caption: "RensaRix Uninstall",
							buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
						}
					}
					else
					{
						if (restart.HasValue)
						{
							MessageBoxManager.Yes = "Restart Now";
							MessageBoxManager.No = "Restart Later";
							MessageBoxManager.Register();
							var restartResult = MessageBox.Show(text: "RensaRix has been uninstalled successfully." + restartMessage,
								caption: "RensaRix Uninstall",
								buttons: MessageBoxButtons.YesNo, icon: MessageBoxIcon.Question, defaultButton: MessageBoxDefaultButton.Button2);

							if (restartResult.Equals(DialogResult.Yes))
							{
								restartUserChoice = true;
							}
							else
							{
								restartUserChoice = false;
							}
						}
						else
						{
							MessageBox.Show(text: "RensaRix has been uninstalled successfully.",
							caption: "RensaRix Uninstall",
							buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Information);
						}
					}
				}

				// Linux returns here, so the batch script and the restart options apply only to
				// Windows.
				if (Platform.IsLinux)
				{
					// The same job as uninst.bat for sh: remove the install folder, then the script itself.
					File.WriteAllText(ltDataDir + "/uninst.sh", "rm -rf \"" + parentFolder.FullName + "\"\nrm -f \"$0\"\n");
					// createPSI is true and wait is false, so output is redirected and drained
					// while Main returns; the working directory becomes /bin, the folder of
					// /bin/sh.
					StartProcess("/bin/sh", ltDataDir + "/uninst.sh", string.Empty, true, true, false);
					return;
				}

				// The script lives in the temp data folder rather than the install folder it
				// removes, so it survives the rmdir and can delete itself at the end.
				using (StreamWriter writer = new StreamWriter(ltDataDir + Path.DirectorySeparatorChar + "uninst.bat"))
				{
					// uninst.exe is deleted first, then the whole install folder, quietly and
					// recursively.
					writer.WriteLine("del /q \"" + parentFolder.FullName + Path.DirectorySeparatorChar + "uninst.exe\"");
					writer.WriteLine("rmdir /s /q \"" + parentFolder.FullName + "\"");

					// null means silent mode or no restart needed, so no shutdown command is
					// written.
					if (restartUserChoice.HasValue)
					{
						if (restartUserChoice.Value == true)
						{
							// Restart Now schedules a reboot in 10 seconds; Restart Later, on the
							// next branch, uses 600 seconds, that is ten minutes.
							writer.WriteLine($@"{Environment.GetFolderPath(Environment.SpecialFolder.System)}{Path.DirectorySeparatorChar}shutdown.exe /r /t 10");
						}
						else
						{
							writer.WriteLine($@"{Environment.GetFolderPath(Environment.SpecialFolder.System)}{Path.DirectorySeparatorChar}shutdown.exe /r /t 600");
						}
					}

					// %~f0 expands to the script's own full path, so the last command removes the
					// script.
					writer.WriteLine("del \"%~f0\"");
				}

				// createPSI and wait are false, so nothing is redirected and Main returns right
				// after starting the script.
				StartProcess(ltDataDir + Path.DirectorySeparatorChar + "uninst.bat", string.Empty, string.Empty, true, false, false);
			}
			catch { }
		}

		/// <summary>
		/// Stops the AV service, runs the bundled uninstaller, deletes AV data and registry trees,
		/// and returns null when the av folder was absent, true when it was deleted, or false on a
		/// failure.
		/// </summary>
		private static bool? UninstallAVComponents(ref List<string> errors)
		{
			bool? restart = null;
			try
			{
				// The av folder sits beside the executing assembly, the uninstaller's own folder,
				// not the install folder Main resolved.
				string baseFolder = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "av");
				string definitionsFolder = Path.Combine(baseFolder, "bin", "bases");
				string logsFolder = Global.LogFolder;
				string definitionsUpdateFolder = Path.Combine(definitionsFolder, "updater");
				string quarantineFolder = Path.Combine(Platform.CommonDocuments, "RensaRix Restored Files");

				try
				{
					// Compares names with case-sensitive Equals; a failure anywhere in the loop is
					// ignored.
					foreach (ServiceController service in ServiceController.GetServices())
					{
						if (service.ServiceName.Equals("RensaRixAV"))
						{
							service.Stop();
						}

					}
				}
				catch (Exception) { }

				// cleanup av
				string uninstaller;
				// Picks the bundled uninstaller matching the OS bitness from the av install
				// subfolder.
				if (Environment.Is64BitOperatingSystem)
				{
					uninstaller = Path.Combine(baseFolder, "install", "UdInstaller64.exe");
				}
				else
				{
					uninstaller = Path.Combine(baseFolder, "install", "UdInstaller32.exe");
				}

				// Runs with --uninstall and blocks until it exits, before any data folders are
				// removed.
				if (File.Exists(uninstaller))
				{
					// run legacy uninstaller as admin
					ProcessStartInfo proc = new ProcessStartInfo
					{
						FileName = uninstaller,
						WorkingDirectory = Path.GetDirectoryName(uninstaller),
						Arguments = Utilities.EscapeArguments("--uninstall"),
						UseShellExecute = false,
						CreateNoWindow = true,
						Verb = "runas"
					};

					// Start the process and wait for it to exit
					Process process = new Process
					{
						StartInfo = proc,
						EnableRaisingEvents = true
					};

					process.Start();
					process.WaitForExit();
				}

				// delete av data folders
				string infectedFolder = Path.Combine(LogFolder, "sdk8");
				// Each data folder is removed with UnrolledRecursiveDelete and then
				// Directory.Delete; an exception from either is swallowed, so one leftover folder
				// does not stop the rest.
				if (Directory.Exists(infectedFolder))
				{
					try
					{
						Utilities.UnrolledRecursiveDelete(infectedFolder);
						Directory.Delete(infectedFolder, true);
					}
					catch (Exception) { }
				}

				if (Directory.Exists(definitionsFolder))
				{
					try
					{
						Utilities.UnrolledRecursiveDelete(definitionsFolder);
						Directory.Delete(definitionsFolder, true);
					}
					catch (Exception) { }
				}

				// This folder lies inside definitionsFolder, so after that delete succeeds the
				// check is false and nothing runs.
				if (Directory.Exists(definitionsUpdateFolder))
				{
					try
					{
						Utilities.UnrolledRecursiveDelete(definitionsUpdateFolder);
						Directory.Delete(definitionsUpdateFolder, true);
					}
					catch (Exception) { }
				}

				if (Directory.Exists(quarantineFolder))
				{
					try
					{
						Utilities.UnrolledRecursiveDelete(quarantineFolder);
						Directory.Delete(quarantineFolder, true);
					}
					catch (Exception) { }
				}

				// run the cleanup scenario
				if (File.Exists(uninstaller))
				{
					// Clears every error gathered so far, including those from Main before this
					// call, so failures to close RensaRix never reach the final dialog.
					errors.Clear();
					// run legacy uninstaller as admin
					ProcessStartInfo proc = new ProcessStartInfo
					{
						FileName = uninstaller,
						WorkingDirectory = Path.GetDirectoryName(uninstaller),
						Arguments = Utilities.EscapeArguments("--cleanup"),
						UseShellExecute = false,
						CreateNoWindow = true,
						Verb = "runas"
					};

					// Start the process and wait for it to exit
					Process process = new Process
					{
						StartInfo = proc,
						EnableRaisingEvents = true
					};

					process.Start();
					process.WaitForExit();
				}

				// delete remaining av folders
				if (Directory.Exists(baseFolder))
				{
					// The install subfolder holding the uninstaller was not touched by the
					// deletions above, so the cleanup run could still find it; only now is the
					// whole av folder removed.
					try
					{
						Utilities.UnrolledRecursiveDelete(baseFolder);
						Directory.Delete(baseFolder, true);
						restart = true;
					}
					catch (Exception)
					{
						restart = false;
					}
				}

				// The Win32NT check keeps registry work off other platforms; DeleteSubKeyTree with
				// false does not throw for a missing tree.
				if (Environment.OSVersion.Platform.Equals(PlatformID.Win32NT))
				{
					// uninstall registry hooks
					if (Environment.Is64BitOperatingSystem)
					{
						// On a 64-bit OS the 32-bit registry branch is addressed explicitly
						// through WOW6432Node.
						using (RegistryKey wowKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node", true))
						{
							// remove Kaspersky SDK registry key
							wowKey.DeleteSubKeyTree(@"KasperskyLab\sdk\AVP8", false);
							wowKey.DeleteSubKeyTree(@"KasperskyLab\Binaries\KAVSDK8.9.2", false);
						}
					}
					else
					{
						using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true))
						{
							// remove Kaspersky SDK registry key
							key.DeleteSubKeyTree(@"KasperskyLab\sdk\AVP8", false);
							key.DeleteSubKeyTree(@"KasperskyLab\Binaries\KAVSDK8.9.2", false);
						}
					}
				}

				// Removes the whole vendor tree after its specific subtrees; an exception here
				// still reaches the outer catch and sets restart to false, even after the folder
				// was deleted.
				if (Environment.OSVersion.Platform.Equals(PlatformID.Win32NT))
				{
					// remove remaining Kaspersky registry keys
					if (Environment.Is64BitOperatingSystem)
					{
						using (RegistryKey wowKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node", true))
						{
							wowKey.DeleteSubKeyTree(@"KasperskyLab", false);
						}
					}
					else
					{
						using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true))
						{
							key.DeleteSubKeyTree(@"KasperskyLab", false);
						}
					}
				}
			}
			catch
			{
				// Errors from this method never enter the list, they only change the returned
				// flag.
				restart = false;
			}

			return restart;
		}

		/// <summary>
		/// Opens HKLM in the view matching the OS bitness, so a 32-bit process reaches 64-bit keys
		/// directly; it creates item only when subKey exists and swallows any exception.
		/// </summary>
		public static void CreateRegKey(string subKey, string item)
		{
			try
			{
				RegistryKey localMachine = null;
				if (Environment.Is64BitOperatingSystem)
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}

				if (localMachine != null)
				{
					RegistryKey installKey = localMachine.OpenSubKey(subKey, true);
					if (installKey != null)
					{
						installKey.CreateSubKey(item);
						installKey.Close();
					}
					localMachine.Close();
				}
			}
			catch { }
		}

		/// <summary>
		/// Returns true both when the file was deleted and when it did not exist, and false only
		/// when an exception occurred.
		/// </summary>
		public static bool DeleteFile(string fileName)
		{
			try
			{
				if (File.Exists(fileName))
				{
					File.Delete(fileName);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// With the default non-recursive mode, a folder that still has contents throws and the
		/// result is false; a missing folder counts as success.
		/// </summary>
		public static bool DeleteFolder(string path, bool recursive = false)
		{
			try
			{
				if (Directory.Exists(path))
				{
					Directory.Delete(path, recursive);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true when subKey does not exist; DeleteSubKey throws when name is missing or
		/// still has subkeys, which returns false.
		/// </summary>
		public static bool DeleteRegKey(string subKey, string name)
		{
			try
			{
				bool returnValue = false;
				RegistryKey localMachine = null;
				if (Environment.Is64BitOperatingSystem)
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}

				if (localMachine != null)
				{
					RegistryKey installKey = localMachine.OpenSubKey(subKey, true);
					if (installKey != null)
					{
						returnValue = true;
						installKey.DeleteSubKey(name);
						installKey.Close();
					}
					else
					{
						returnValue = true;
					}
					localMachine.Close();
				}
				else
				{
					returnValue = true;
				}
				return returnValue;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true when subKey does not exist, but DeleteValue throws for a missing value, so
		/// deleting an already removed value returns false.
		/// </summary>
		public static bool DeleteRegValue(string subKey, string value)
		{
			try
			{
				bool returnValue = false;
				RegistryKey localMachine = null;
				if (Environment.Is64BitOperatingSystem)
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}

				if (localMachine != null)
				{
					RegistryKey installKey = localMachine.OpenSubKey(subKey, true);
					if (installKey != null)
					{
						returnValue = true;
						installKey.DeleteValue(value);
						installKey.Close();
					}
					else
					{
						returnValue = true;
					}
					localMachine.Close();
				}
				else
				{
					returnValue = true;
				}
				return returnValue;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// An empty item reads the default value; a missing value gives null, a missing key gives
		/// an empty string, and a non-string value fails the cast and returns an empty string.
		/// </summary>
		public static string ReadRegKey(string subKey, string item)
		{
			try
			{
				string returnValue = String.Empty;
				RegistryKey localMachine = null;
				if (Environment.Is64BitOperatingSystem)
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}

				if (localMachine != null)
				{
					RegistryKey installKey = localMachine.OpenSubKey(subKey, false);
					if (installKey != null)
					{
						returnValue = (string)installKey.GetValue(item);
						installKey.Close();
					}
					localMachine.Close();
				}
				return returnValue;
			}
			catch
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// With createPSI, output is redirected and drained asynchronously, so a child that writes
		/// a lot of output does not block while this process waits on it. With UseShellExecute
		/// false, the runas verb does not request elevation; the child inherits this process's
		/// rights.
		/// </summary>
		public static void StartProcess(string fileName, string args = "", string workingDir = "", bool admin = true, bool createPSI = true, bool wait = true)
		{
			// Set startInfo properties of the process object.
			Process proc = new Process();
			// Only this branch redirects output, which requires UseShellExecute false.
			if (createPSI)
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();

				startInfo.FileName = fileName;

				if (!String.IsNullOrEmpty(workingDir))
				{
					startInfo.WorkingDirectory = workingDir;
				}
				else
				{
					// Without workingDir, the folder of fileName is used; for installutil that is
					// the framework folder.
					startInfo.WorkingDirectory = Path.GetDirectoryName(fileName);
				}

				if (!String.IsNullOrEmpty(args))
				{
					startInfo.Arguments = args;
				}

				startInfo.CreateNoWindow = true;
				startInfo.RedirectStandardOutput = true;
				startInfo.RedirectStandardError = true;
				startInfo.UseShellExecute = false;

				if (admin)
				{
					startInfo.Verb = "runas";
				}

				// Link the created ProcessStartInfo to hour process object
				proc.StartInfo = startInfo;
				proc.EnableRaisingEvents = true;
			}
			else
			{
				// Uses the Process's own default StartInfo, without redirection or arguments, so
				// args is not passed in this branch.
				proc.StartInfo.FileName = fileName;

				if (!String.IsNullOrEmpty(workingDir))
				{
					proc.StartInfo.WorkingDirectory = workingDir;
				}
				else
				{
					proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(fileName);
				}
				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = false;

				if (admin)
				{
					proc.StartInfo.Verb = "runas";
				}
			}
			proc.Start();
			if (createPSI)
			{
				// No OutputDataReceived or ErrorDataReceived handlers are attached in the shown
				// code, so the lines are read and dropped.
				proc.BeginOutputReadLine();
				proc.BeginErrorReadLine();
			}
			// Without wait the call returns as soon as the child has started.
			if (wait)
			{
				proc.WaitForExit();
			}
		}

		/// <summary>
		/// Unlike the delete helpers, this returns false when subKey does not exist; it returns
		/// true only after the value was written.
		/// </summary>
		public static bool WriteRegKey(string subKey, string item, string value)
		{
			try
			{
				bool returnValue = false;
				RegistryKey localMachine = null;
				if (Environment.Is64BitOperatingSystem)
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				}
				else
				{
					localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				}

				if (localMachine != null)
				{
					RegistryKey installKey = localMachine.OpenSubKey(subKey, true);
					if (installKey != null)
					{
						returnValue = true;
						// A string value is stored as a string type, and an existing value of that
						// name is replaced.
						installKey.SetValue(item, value);
						installKey.Close();
					}
					localMachine.Close();
				}
				return returnValue;
			}
			catch
			{
				return false;
			}
		}
	}
}
