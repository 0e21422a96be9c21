using System;
using System.IO;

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
	}
}
