using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;

namespace RensaRix.Shared
{
	public static class Utilities
	{
		/// <summary>
		/// Joins the arguments into one Windows command line, quoting and escaping each one so that
		/// CommandLineToArgvW reads the same arguments back (quotes around blanks, backslashes doubled
		/// before a quote, inner quotes escaped).
		/// </summary>
		public static string EscapeArguments(params string[] args)
		{
			StringBuilder arguments = new StringBuilder();
			foreach (string arg in args)
			{
				if (arguments.Length > 0)
				{
					arguments.Append(' ');
				}
				if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
				{
					arguments.Append(arg);
					continue;
				}
				arguments.Append('"');
				for (int i = 0; i < arg.Length; i++)
				{
					int backslashes = 0;
					while (i < arg.Length && arg[i] == '\\')
					{
						backslashes++;
						i++;
					}
					if (i == arg.Length)
					{
						arguments.Append('\\', backslashes * 2);
					}
					else if (arg[i] == '"')
					{
						arguments.Append('\\', backslashes * 2 + 1).Append('"');
					}
					else
					{
						arguments.Append('\\', backslashes).Append(arg[i]);
					}
				}
				arguments.Append('"');
			}
			return arguments.ToString();
		}

		/// <summary>
		/// Deletes everything inside a folder without recursion: files folder by folder from a stack,
		/// then the subfolders deepest first. The folder itself stays; callers delete it afterwards.
		/// </summary>
		public static void UnrolledRecursiveDelete(string path)
		{
			List<string> folders = new List<string>();
			Stack<string> pending = new Stack<string>();
			pending.Push(path);
			while (pending.Count > 0)
			{
				string folder = pending.Pop();
				foreach (string file in Directory.GetFiles(folder))
				{
					File.Delete(file);
				}
				foreach (string subFolder in Directory.GetDirectories(folder))
				{
					folders.Add(subFolder);
					pending.Push(subFolder);
				}
			}
			for (int i = folders.Count - 1; i >= 0; i--)
			{
				Directory.Delete(folders[i]);
			}
		}

		/// <summary>
		/// Sets each setting that a NAME=VALUE argument of the program's command line names; the value is kept with
		/// the next Save. The start commands point the programs' addresses at the stand-ins this way.
		/// </summary>
		public static void ApplyCommandLineSettings(ApplicationSettingsBase settings)
		{
			string[] arguments = Environment.GetCommandLineArgs();
			for (int i = 1; i < arguments.Length; i++)
			{
				int equals = arguments[i].IndexOf('=');
				if (equals > 0 && settings.Properties[arguments[i].Substring(0, equals)] != null)
				{
					settings[arguments[i].Substring(0, equals)] = arguments[i].Substring(equals + 1);
				}
			}
		}
	}
}
