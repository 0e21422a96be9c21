using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RensaRix.Tests
{
	[Collection("Log folder")]
	public class UninstallerTests
	{
		// Runs the built uninst.exe as a user does ("mono uninst.exe /s") from a temporary install folder.
		[Fact]
		public void SilentUninstallRemovesProgramAndLogFiles()
		{
			string install = Path.Combine(Path.GetTempPath(), "RensaRixInstall" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(install);
			foreach (string file in new[] { "uninst.exe", "RensaRix.Shared.dll" })
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(install, file));
			}
			string[] programFiles = { "RensaRix.exe", "BelneDor.exe", "SolnoTia.dll", "kave8.NET.dll", "tunnel.dll", "RensaRix.exe.config", "RensaRix.log" };
			foreach (string file in programFiles)
			{
				File.WriteAllText(Path.Combine(install, file), "");
			}
			string logFile = "/usr/local/share/RensaRix/RensaRixTests.log";
			Directory.CreateDirectory(Path.GetDirectoryName(logFile));
			File.WriteAllText(logFile, "");

			using (Process uninst = Process.Start(new ProcessStartInfo("mono", "uninst.exe /s") { WorkingDirectory = install, UseShellExecute = false }))
			{
				Assert.True(uninst.WaitForExit(60000));
				Assert.Equal(0, uninst.ExitCode);
			}

			Assert.All(programFiles, file => Assert.False(File.Exists(Path.Combine(install, file)), file));
			Assert.False(File.Exists(logFile));
		}
	}
}
