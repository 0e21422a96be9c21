// STAND-IN, not part of the product: the program's setup, RensaRixSetup.exe, is outside this project. The backend
// stand-in serves this one for download (GET /download/RensaRixSetup.exe, from download/ beside its data file), and the
// service saves it where "Update Now" starts it. It installs nothing: it only records the file that was started and the
// arguments it was started with ("/update N /S"), one line in RensaRixSetup.started.txt beside itself.
using System;
using System.IO;
using System.Reflection;

namespace Setup
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			string file = Assembly.GetExecutingAssembly().Location;
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(file), "RensaRixSetup.started.txt"), file + " " + string.Join(" ", args) + Environment.NewLine);
		}
	}
}
