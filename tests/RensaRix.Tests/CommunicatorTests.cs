using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BelneDor.Backend;
using RensaRix.Shared;
using Xunit;

namespace RensaRix.Tests
{
	// Shares a collection with ServiceTests: one test changes the Communicators' static timeout.
	[Collection("Communicator")]
	public class CommunicatorTests
	{
		[Fact]
		public void ReplyCarriesTheCommandGuidAndResponseIdsAreRefused()
		{
			string name = "Test" + Guid.NewGuid().ToString("N");
			Communicator ui = new Communicator(name + "-UI", name + "-SVC");
			Communicator service = new Communicator(name + "-SVC", name + "-UI");
			try
			{
				// A wait that times out leaves the lock alone (it used to release a lock it did not hold, and throw).
				int timeout = Communicator.ComSysUtils.TIMEOUT_MS;
				Communicator.ComSysUtils.TIMEOUT_MS = 100;
				ManualResetEvent taken = new ManualResetEvent(false);
				Thread holder = new Thread(() => { service.receiver.send_memory_mutex.WaitOne(); taken.Set(); Thread.Sleep(300); service.receiver.send_memory_mutex.ReleaseMutex(); });
				holder.Start();
				taken.WaitOne();
				Assert.False(service.receiver.ReadMessage(out Guid unused, out byte[] message));
				holder.Join();
				Communicator.ComSysUtils.TIMEOUT_MS = timeout;

				Guid received = Guid.Empty;
				service.CommandReceived += c => { received = c.guid; service.SendResponse(c, ResponseIDs.Response1, c.Info); return Task.Delay(0); };
				ui.StartComms();
				service.StartComms();
				Command reply = ui.SendCommand(CommandIDs.AppVersion, ResponseIDs.Standby_SuccessFail, "ping", 20).Result;
				Assert.Equal(ResponseIDs.Response1, reply.ResponseID);
				Assert.Equal(received, reply.guid);
				Assert.Equal("ping", reply.Info);

				// A request may not carry a reply's id, nor a reply a request's.
				Assert.Null(ui.SendCommand(CommandIDs.AppVersion, ResponseIDs.Response1, "", 1).Result);
				Assert.False(service.SendResponse(reply, ResponseIDs.Standby_OK, ""));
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
