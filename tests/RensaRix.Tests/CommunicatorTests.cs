using System;
using System.IO;
using System.IO.MemoryMappedFiles;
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
		/// <summary>
		/// Runs the step while another thread holds the lock for 300 ms and the Communicators wait 100 ms for a lock.
		/// </summary>
		private static void WhileHeld(CrossProcessMutex held, Action step)
		{
			int timeout = ServiceCommunicator.ComSysUtils.TIMEOUT_MS;
			ServiceCommunicator.ComSysUtils.TIMEOUT_MS = UICommunicator.ComSysUtils.TIMEOUT_MS = 100;
			ManualResetEvent taken = new ManualResetEvent(false);
			Thread holder = new Thread(() => { held.WaitOne(); taken.Set(); Thread.Sleep(300); held.ReleaseMutex(); });
			holder.Start();
			taken.WaitOne();
			try
			{
				step();
			}
			finally
			{
				holder.Join();
				ServiceCommunicator.ComSysUtils.TIMEOUT_MS = UICommunicator.ComSysUtils.TIMEOUT_MS = timeout;
			}
		}

		/// <summary>
		/// The UI's Communicator and the service's on names of their own, whose files are removed afterwards.
		/// </summary>
		private static void WithPair(Action<UICommunicator, ServiceCommunicator> test)
		{
			string name = "Test" + Guid.NewGuid().ToString("N");
			UICommunicator ui = new UICommunicator(name + "-UI", name + "-SVC");
			ServiceCommunicator service = new ServiceCommunicator(name + "-SVC", name + "-UI");
			try
			{
				test(ui, service);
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

		/// <summary>
		/// A message that is no command, one side's sending across a lock the other holds past the timeout, and an
		/// acknowledgement left in the map from an earlier run: the channel goes on to carry the next request.
		/// </summary>
		private static void ChannelGoesOn(CrossProcessMutex sendBox, MemoryMappedFile acks,
			Action sendNoCommand, Action<bool> receiving, Func<string, Task<Command>> send)
		{
			sendNoCommand();
			Assert.Equal("after!", send("after").Result?.Info);

			Task<Command> held = null;
			WhileHeld(sendBox, () => held = send("held"));
			Assert.Equal("held!", held.Result?.Info);

			receiving(false);
			Thread.Sleep(500); // the sender's own check of the last acknowledgement is over
			using (var accessor = acks.CreateViewAccessor())
			{
				accessor.WriteArray(0, Guid.NewGuid().ToByteArray(), 0, 16);
			}
			Task.Delay(500).ContinueWith(delay => receiving(true));
			Assert.Equal("first!", send("first").Result?.Info);
			Assert.Equal("second!", send("second").Result?.Info);
		}

		[Fact]
		public void ChannelGoesOnAfterABadMessageAHeldLockAndAStaleAck()
		{
			WithPair((ui, service) =>
			{
				service.CommandReceived += c => { service.SendResponse(c, ResponseIDs.Response1, c.Info + "!"); return Task.Delay(0); };
				ui.CommandReceived += c => { ui.SendResponse(c, ResponseIDs.Response1, c.Info + "!"); return Task.Delay(0); };
				ui.StartComms();
				service.StartComms();
				ChannelGoesOn(ui.sender.send_memory_mutex, ui.sender.marked_guids, () => ui.sender.AddMessageToQueue<Command>(null),
					on => service.receiver.Processing_Switch = on, info => ui.SendCommand(CommandIDs.AppVersion, ResponseIDs.Standby_SuccessFail, info, 10));
				ChannelGoesOn(service.sender.send_memory_mutex, service.sender.marked_guids, () => service.sender.AddMessageToQueue<Command>(null),
					on => ui.receiver.Processing_Switch = on, info => service.SendCommand(CommandIDs.Inform, ResponseIDs.Standby_OK, info, 10));
			});
		}

		// The UI's Communicator and the service's, each side's request answered by the other.
		[Fact]
		public void ReplyCarriesTheCommandGuidAndResponseIdsAreRefused()
		{
			WithPair((ui, service) =>
			{
				// A read or a clear whose wait for the lock times out leaves the lock alone (it used to release a lock it
				// did not hold, and throw).
				WhileHeld(service.receiver.send_memory_mutex, () => Assert.False(service.receiver.ReadMessage(out Guid unused, out byte[] message)));
				WhileHeld(ui.receiver.send_memory_mutex, () => Assert.False(ui.receiver.ReadMessage(out Guid unused, out byte[] message)));
				WhileHeld(service.receiver.send_memory_mutex, service.receiver.EraseSentMessageGUID);
				WhileHeld(ui.receiver.send_memory_mutex, ui.receiver.EraseSentMessageGUID);
				WhileHeld(service.sender.receipt_acknowledgement_memory_mutex, service.sender.ClearMarkedGUIDS);
				WhileHeld(ui.sender.receipt_acknowledgement_memory_mutex, ui.sender.ClearMarkedGUIDS);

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
				// Text beyond ASCII, such as a network's name, arrives as it was sent.
				Assert.Equal("Café Wi-Fi!", service.SendCommand(CommandIDs.Inform, ResponseIDs.Standby_OK, "Café Wi-Fi", 20).Result.Info);

				// A request may not carry a reply's id, nor a reply a request's.
				Assert.Null(ui.SendCommand(CommandIDs.AppVersion, ResponseIDs.Response1, "", 1).Result);
				Assert.False(service.SendResponse(reply, ResponseIDs.Standby_OK, ""));
				Assert.False(ui.SendResponse(reply, ResponseIDs.Standby_OK, ""));
			});
		}
	}
}
