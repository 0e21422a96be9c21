using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace RensaRix.Shared
{
	/// <summary>
	/// The operating system the programs run on; the code branches on it where a Windows-only call has a Linux path.
	/// </summary>
	public static class Platform
	{
		public static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		public static bool IsLinux
		{
			get { return Environment.OSVersion.Platform == PlatformID.Unix; }
		}

		public static bool IsWindows8Plus
		{
			get { return IsWindows && Environment.OSVersion.Version >= new Version(6, 2); }
		}

		public static bool IsWindows10Plus
		{
			get { return IsWindows && Environment.OSVersion.Version >= new Version(10, 0); }
		}

		public static bool IsWindows11Plus
		{
			get { return IsWindows10Plus && Environment.OSVersion.Version.Build >= 22000; }
		}

		public static string Name
		{
			get
			{
				if (IsWindows11Plus) return "Windows 11";
				if (IsWindows10Plus) return "Windows 10";
				if (IsWindows) return "Windows";
				return IsLinux ? "Linux" : Environment.OSVersion.Platform.ToString();
			}
		}

		/// <summary>
		/// The folder of every program's log files, the same one the uninstaller clears.
		/// </summary>
		public static string LogFolder
		{
			get
			{
				if (IsWindows)
				{
					return Path.GetTempPath() + "RensaRix";
				}
				return "/usr/local/share/RensaRix";
			}
		}

		/// <summary>
		/// The machine-wide documents folder (Windows' public documents); Mono has none on Linux, so there it is the
		/// folder beside the log folder.
		/// </summary>
		public static string CommonDocuments
		{
			get
			{
				if (IsWindows)
				{
					return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
				}
				return "/usr/local/share/Documents";
			}
		}

		/// <summary>
		/// The running processes of a program, by the name Process.GetProcessesByName takes. Under Mono on Linux a .NET
		/// program runs as a mono process, so those are also found by the program file their command line runs.
		/// </summary>
		public static Process[] GetProcessesByName(string name)
		{
			if (!IsLinux)
			{
				return Process.GetProcessesByName(name);
			}
			List<Process> processes = new List<Process>(Process.GetProcessesByName(name));
			foreach (string folder in Directory.GetDirectories("/proc"))
			{
				try
				{
					string program = File.ReadAllText(Path.Combine(folder, "cmdline")).Split('\0').FirstOrDefault(argument => argument.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
					if (program != null && Path.GetFileNameWithoutExtension(program) == name)
					{
						processes.Add(Process.GetProcessById(int.Parse(Path.GetFileName(folder))));
					}
				}
				catch (Exception)
				{
					// Not a process, or one that has ended meanwhile.
				}
			}
			return processes.ToArray();
		}
	}
}
