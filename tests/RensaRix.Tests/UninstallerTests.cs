using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RensaRix.Tests
{
	// The uninstaller ends every running program of the product, so it runs when no other test runs one.
	[CollectionDefinition("Uninstaller", DisableParallelization = true)]
	public class UninstallerCollection { }

	[Collection("Uninstaller")]
	public class UninstallerTests
	{
		// Runs the built uninst.exe as a user does ("mono uninst.exe /s") from a temporary install folder, while the
		// service runs from it (with a /dev/shm of its own, off the other tests' link).
		[Fact]
		public void SilentUninstallEndsTheServiceAndRemovesProgramAndLogFiles()
		{
			string install = Path.Combine(Path.GetTempPath(), "RensaRixInstall" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(install);
			string[] programFiles = { "BelneDor.exe", "kave8.NET.dll", "RensaRix.exe", "SolnoTia.dll", "tunnel.dll", "RensaRix.exe.config", "RensaRix.log" };
			foreach (string file in new[] { "uninst.exe", "RensaRix.Shared.dll", "Newtonsoft.Json.dll", "BelneDor.exe", "kave8.NET.dll" })
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(install, file));
			}
			foreach (string file in programFiles.Skip(2))
			{
				File.WriteAllText(Path.Combine(install, file), "");
			}
			string logFile = "/usr/local/share/RensaRix/RensaRixTests.log";
			Directory.CreateDirectory(Path.GetDirectoryName(logFile));
			File.WriteAllText(logFile, "");
			Process service = Process.Start(new ProcessStartInfo("unshare", "--mount --propagation private sh -c \"mount -t tmpfs tmpfs /dev/shm && exec mono BelneDor.exe\"")
				{ WorkingDirectory = install, UseShellExecute = false, RedirectStandardOutput = true });
			Assert.Contains("running", service.StandardOutput.ReadLine());

			using (Process uninst = Process.Start(new ProcessStartInfo("mono", "uninst.exe /s") { WorkingDirectory = install, UseShellExecute = false }))
			{
				Assert.True(uninst.WaitForExit(60000));
				Assert.Equal(0, uninst.ExitCode);
			}

			Assert.True(service.WaitForExit(10000));
			Assert.All(programFiles, file => Assert.False(File.Exists(Path.Combine(install, file)), file));
			Assert.False(File.Exists(logFile));
		}
	}
}
