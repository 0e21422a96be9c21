using System;
using System.IO;
using kavsdk8l3;
using Xunit;

namespace RensaRix.Tests
{
	public class WrapperTests
	{
		// The service creates the Wrapper over av/bin; a folder without the engine library is refused with the Wrapper's own exception.
		[Fact]
		public void FolderWithoutEngineLibraryIsRefused()
		{
			string bin = Path.Combine(Path.GetTempPath(), "RensaRixAV" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(bin);

			var ex = Assert.Throws<Wrapper.LoadLibraryException>(() => new Wrapper(bin));

			Assert.EndsWith("kave8.dll", ex.dllPath);
			Assert.NotEqual(0, ex.win32Error);
		}
	}
}
