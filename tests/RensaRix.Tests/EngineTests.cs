using System;
using System.IO;
using System.Runtime.InteropServices;
using kavsdk8l3;
using kavsdk8l3.Enums;
using kavsdk8l3.Functions;
using kavsdk8l3.Structures;
using Xunit;

namespace RensaRix.Tests
{
	// The real Wrapper over the engine stand-in that the build puts in install/av/bin. The engine is one per
	// process, so every test that initializes it belongs to this collection.
	[Collection("kave8 engine")]
	public class EngineTests
	{
		// Built at run time so that no file of the project holds the test string whole.
		internal static readonly string EicarHead = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$";
		internal static readonly string EicarTail = "EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
		private static string lastThreat;
		private static readonly PFNCALLBACKW callback = (ev, id, name, data, context) =>
		{
			if (ev == Event.EVENT_DETECT)
				lastThreat = Marshal.PtrToStringUni(Marshal.ReadIntPtr(data, 12));
			return CALLBACK_RESULT.CLBK_OK;
		};

		private static void WithEngine(Action<Wrapper, string, string> test)
		{
			string dir = Path.Combine(Path.GetTempPath(), "RensaRixEngine" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var wrapper = new Wrapper(Path.Combine(LauncherTests.Install, "av", "bin"));
			var settings = new KAV_SETTINGS { structSize = (uint)Marshal.SizeOf(typeof(KAV_SETTINGS)), databasesFolder = Path.Combine(dir, "bases"), backupFolder = Path.Combine(dir, "backup"), userCallback = callback };
			Assert.Equal(ResultCode.S_OK, wrapper.kaveInitializeEx(ref settings));
			string eicar = Path.Combine(dir, "eicar.com");
			File.WriteAllText(eicar, string.Concat(EicarHead, EicarTail));
			try { test(wrapper, dir, eicar); }
			finally { wrapper.kaveUninitialize(); wrapper.FreeLibrary(); Directory.Delete(dir, true); }
		}

		[Fact]
		public void ScanFindsEicarInAFileAndNotInACleanOne()
		{
			WithEngine((wrapper, dir, eicar) =>
			{
				string clean = Path.Combine(dir, "clean.txt");
				File.WriteAllText(clean, EicarTail);

				Assert.Equal(ResultCode.S_OK, wrapper.kaveScanFile(clean, 0, 0, CleaningMode.KAV_SKIP, 0, IntPtr.Zero, out uint _, out KAV_RESULT cleanResult));
				Assert.Equal(KAV_RESULT.KAV_S_R_CLEAN, cleanResult);
				Assert.Equal(ResultCode.S_OK, wrapper.kaveScanFile(eicar, 0, 0, CleaningMode.KAV_SKIP, 0, IntPtr.Zero, out uint _, out KAV_RESULT result));
				Assert.Equal(KAV_RESULT.KAV_S_R_INFECTED, result);
				Assert.Equal("EICAR-Test-File", lastThreat);
				Assert.True(File.Exists(eicar));
			});
		}

		[Fact]
		public void DeletingScanQuarantinesTheFileWhichRestoresAndDeletes()
		{
			WithEngine((wrapper, dir, eicar) =>
			{
				string content = File.ReadAllText(eicar);
				wrapper.kaveScanFile(eicar, 0, 0, CleaningMode.KAV_DELETE, 0, IntPtr.Zero, out uint _, out KAV_RESULT result);
				Assert.Equal(KAV_RESULT.KAV_S_R_DISINFECTED, result);
				Assert.False(File.Exists(eicar));

				uint count = 4;
				var ids = new ulong[count];
				Assert.Equal(ResultCode.S_OK, wrapper.kaveQBGetIds(ids, ref count));
				Assert.Equal(1u, count);
				var info = new KAV_QB_OBJECT_INFO();
				Assert.Equal(ResultCode.S_OK, wrapper.kaveQBGetObjectInfo(ids[0], ref info));
				Assert.Equal(eicar, info.objectPath);

				Assert.Equal(ResultCode.S_OK, wrapper.kaveQBRestoreObject(ids[0], null));
				Assert.Equal(content, File.ReadAllText(eicar));

				wrapper.kaveScanFile(eicar, 0, 0, CleaningMode.KAV_DELETE, 0, IntPtr.Zero, out uint _, out result);
				count = 4;
				wrapper.kaveQBGetIds(ids, ref count);
				Assert.Equal(ResultCode.S_OK, wrapper.kaveQBDeleteObject(ids[0]));
				count = 4;
				wrapper.kaveQBGetIds(ids, ref count);
				wrapper.kaveQBGetUsedSpace(out ulong used);
				Assert.Equal(0u, count);
				Assert.Equal(0ul, used);
			});
		}
	}
}
