using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace RensaRix.Tests
{
	// The uninstaller clears the log folder the launcher writes, so they don't run side by side.
	[Collection("Log folder")]
	public class LauncherTests
	{
		internal static readonly string Install = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "install"));

		// Each launcher gets a /dev/shm of its own, so the UI it loads does not talk over the other tests' link; the
		// running instance is found through the log folder.
		internal static Process StartLauncher()
		{
			return Process.Start(new ProcessStartInfo("unshare", "--mount --propagation private sh -c \"mount -t tmpfs tmpfs /dev/shm && exec mono RensaRix.exe\"") { WorkingDirectory = Install, UseShellExecute = false });
		}

		// A second start finds the running launcher, hands it the front and exits; both log to today's file.
		[Fact]
		public void SecondStartFindsTheFirstAndExits()
		{
			string log = string.Format("/usr/local/share/RensaRix/RensaRix_{0:yyyy-MM-dd}.txt", DateTime.Now);
			File.Delete(log);
			File.Delete("/usr/local/share/RensaRix/RensaRix.instance");
			Process first = StartLauncher();
			try
			{
				for (int i = 0; i < 120 && !File.Exists("/usr/local/share/RensaRix/RensaRix.instance"); i++) Thread.Sleep(500);

				using (Process second = StartLauncher())
				{
					Assert.True(second.WaitForExit(60000));
					Assert.Equal(0, second.ExitCode);
				}
				Assert.False(first.HasExited);
				string lines = File.ReadAllText(log);
				Assert.Contains("RensaRix initializing", lines);
				Assert.Contains("Multiple instance(s) found", lines);
			}
			finally
			{
				first.Kill();
				File.Delete("/usr/local/share/RensaRix/RensaRix.instance");
			}
		}
	}
}
