using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RensaRix.Shared;
using Xunit;
using ServiceCommunicator = BelneDor.Backend.Communicator;
using UICommunicator = SolnoTia.Backend.Communicator;

namespace RensaRix.Tests
{
	// Shares a collection with ServiceTests: the test changes the Communicators' static timeouts.
	[Collection("Communicator")]
	public class CommunicatorTests
	{
		// A read whose wait for the lock times out leaves the lock alone (it used to release a lock it did not
		// hold, and throw).
		private static void ReadTimesOut(CrossProcessMutex held, Func<bool> read)
		{
			ManualResetEvent taken = new ManualResetEvent(false);
			Thread holder = new Thread(() => { held.WaitOne(); taken.Set(); Thread.Sleep(300); held.ReleaseMutex(); });
			holder.Start();
			taken.WaitOne();
			Assert.False(read());
			holder.Join();
		}

		// The UI's Communicator and the service's, each side's request answered by the other.
		[Fact]
		public void ReplyCarriesTheCommandGuidAndResponseIdsAreRefused()
		{
			string name = "Test" + Guid.NewGuid().ToString("N");
			UICommunicator ui = new UICommunicator(name + "-UI", name + "-SVC");
			ServiceCommunicator service = new ServiceCommunicator(name + "-SVC", name + "-UI");
			try
			{
				int timeout = ServiceCommunicator.ComSysUtils.TIMEOUT_MS;
				ServiceCommunicator.ComSysUtils.TIMEOUT_MS = UICommunicator.ComSysUtils.TIMEOUT_MS = 100;
				ReadTimesOut(service.receiver.send_memory_mutex, () => service.receiver.ReadMessage(out Guid unused, out byte[] message));
				ReadTimesOut(ui.receiver.send_memory_mutex, () => ui.receiver.ReadMessage(out Guid unused, out byte[] message));
				ServiceCommunicator.ComSysUtils.TIMEOUT_MS = UICommunicator.ComSysUtils.TIMEOUT_MS = timeout;

				Guid received = Guid.Empty;
				service.CommandReceived += c => { received = c.guid; service.SendResponse(c, ResponseIDs.Response1, c.Info); return Task.Delay(0); };
				ui.CommandReceived += c => { ui.SendResponse(c, ResponseIDs.Response1, c.Info + "!"); return Task.Delay(0); };
				ui.StartComms();
				service.StartComms();
				Command reply = ui.SendCommand(CommandIDs.AppVersion, ResponseIDs.Standby_SuccessFail, "ping", 20).Result;
				Assert.Equal(ResponseIDs.Response1, reply.ResponseID);
				Assert.Equal(received, reply.guid);
				Assert.Equal("ping", reply.Info);
				Assert.Equal("pong!", service.SendCommand(CommandIDs.Inform, ResponseIDs.Standby_OK, "pong", 20).Result.Info);

				// A request may not carry a reply's id, nor a reply a request's.
				Assert.Null(ui.SendCommand(CommandIDs.AppVersion, ResponseIDs.Response1, "", 1).Result);
				Assert.False(service.SendResponse(reply, ResponseIDs.Standby_OK, ""));
				Assert.False(ui.SendResponse(reply, ResponseIDs.Standby_OK, ""));
			}
			finally
			{
				ui.StopComms();
				service.StopComms();
				foreach (string file in Directory.GetFiles(CrossProcessMutex.SharedFolder, "Global." + name + "*"))
				{
					File.Delete(file);
				}
			}
		}
	}
}
