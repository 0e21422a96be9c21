using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using System.IO.MemoryMappedFiles;
using System.Security.AccessControl;
using RensaRix.Shared;

namespace BelneDor.Backend
{
	/// <summary>
	/// PLACE INCLUDED FOR COMPATIBILITY WITH OTHER BRANCHES TO WHICH WE CAN BACKPORT
	/// 
	/// Communication System class descending from core to implement the service's inbox counterpot to the Communication Controller class
	/// </summary>
	public class Communicator
	{
		private static readonly bool DEBUG_COMSYS = System.IO.File.Exists(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\netstandard.dll");
		/// <summary>
		/// PLACE INCLUDED FOR COMPATIBILITY WITH OTHER BRANCHES TO WHICH WE CAN BACKPORT
		/// 
		/// Static class holding utilitise and definitions for <cref see="Communicator"/>
		/// </summary>
		public static class ComSysUtils
		{
			/// <summary>
			/// PLACE INCLUDED FOR COMPATIBILITY WITH OTHER BRANCHES TO WHICH WE CAN BACKPORT
			/// 
			/// Constant holding the size of the memory maps used for communication, defaults to 10MB
			/// </summary>
			public static readonly int MEMORY_MAP_SIZE = 10 * 1024 * 1024;
			/// <summary>
			/// PLACE INCLUDED FOR COMPATIBILITY WITH OTHER BRANCHES TO WHICH WE CAN BACKPORT
			/// 
			/// Constant holding the fixed size of the Guid length in bytes
			/// </summary>
			public static readonly int GUID_SIZE = 16;
			/// <summary>
			/// PLACE INCLUDED FOR COMPATIBILITY WITH OTHER BRANCHES TO WHICH WE CAN BACKPORT
			/// 
			/// Timeout in milliseconds for interactions with the memory maps before throwing an exception
			/// </summary>
			public static int TIMEOUT_MS = 60000;
			private static object debug_lock = new object();
			/// <summary>
			/// ComSys method to get the mutex that will allow locking and therefore synchronisation of
			/// access to a certain memory map between two processes
			/// </summary>
			/// <param name="mutex_name">Mutex name that will identify it uniquely on the machine</param>
			/// <param name="initially_owned">If true, the owner of this mutex will be the first one in line</param>
			/// <returns>Mutex instance if obtained, throws exception otherwise</returns>
			public static CrossProcessMutex GetMutex(string mutex_name, bool initially_owned = false)
			{
				if (Platform.IsLinux)
				{
					return new CrossProcessMutex(mutex_name);
				}
				if (Mutex.TryOpenExisting(mutex_name, out Mutex result))
				{
					return result;
				}
				MutexSecurity security = new MutexSecurity();
				security.AddAccessRule(new MutexAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
					MutexRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
				result = new Mutex(initially_owned, mutex_name, out bool createdNew, security);
				if (initially_owned && !createdNew)
				{
					result.WaitOne();
				}
				return result;
			}
			/// <summary>
			/// ComSys method to obtain the memory mapped file instance that will allow sharing and therefore the IPC between 
			/// two processes
			/// </summary>
			/// <param name="map_name">Memory mapped file name that will identify it uniquely on the machine</param>
			/// <param name="size">Size of the memory map in bytes that are to be preallocated</param>
			/// <param name="mutex">Mutex instance gated for receing access to the memory map</param>
			/// <returns>Memory mapped file instance if obtained, but otherwise throws exception</returns>
			public static MemoryMappedFile GetMemoryMappedFile(string map_name, int size, CrossProcessMutex mutex)
			{
				try
				{
					mutex.WaitOne();
					if (Platform.IsLinux)
					{
						return CrossProcessMap.CreateOrOpen(map_name, size);
					}
					MemoryMappedFileSecurity memory_map_security = new MemoryMappedFileSecurity();
					memory_map_security.AddAccessRule(new System.Security.AccessControl.AccessRule<MemoryMappedFileRights>(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
						MemoryMappedFileRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
					return MemoryMappedFile.CreateOrOpen(map_name, size, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.DelayAllocatePages,
						memory_map_security, System.IO.HandleInheritability.Inheritable);
				}
				catch (Exception e)
				{
					Global.LogEvent(typeof(ComSysUtils), $"Getting the memory mapped view accessor {map_name} of size {size} failed with message {e.Message}");
					return null;
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}
			/// <summary>
			/// Debug hook for logging the memory map traffic, it does nothing in this build
			/// </summary>
			/// <param name="logs">Log lines</param>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
			public static void SafeWriteToMemoryMapDebugLog(params string[] logs)
			{
			}
			/// <summary>
			/// Defualt utf-8 JSON decode to a given type of a byte* buffer
			/// </summary>
			/// <typeparam name="T">Type to which to decode the buffer to</typeparam>
			/// <param name="JsonStringByteArray">JSON string encoding in a byte[] of UTF-8 chars</param>
			/// <returns>Instance of type T</returns>
			public static T Decode<T>(byte[] JsonStringByteArray)
			{
				if (!(typeof(T).IsSerializable))
				{
					throw new ArgumentException(string.Format("Type {0} is not serializable.", typeof(T)));
				}
				T result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(JsonStringByteArray));
				return result;
			}
			/// <summary>
			/// Default utf-8 JSON encode for a given type into a byte* buffer
			/// </summary>
			/// <typeparam name="T">Type to from which to encode the JSON string</typeparam>
			/// <param name="data">Instance of type T to encode into JSON and the UTF-8 byte[]</param>
			/// <returns>UTF-8 encoded JSON string</returns>
			public static byte[] Encode<T>(T data)
			{
				try
				{
					if (!(typeof(T).IsSerializable))
					{
						throw new ArgumentException(string.Format("Type {0} is not serializable.", typeof(T)));
					}
					return Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(data));
				}
				catch
				{
					return new byte[0];
				}
			}
		}
		private bool p_IsBusy;
		/// <summary>
		/// Property evaluated true when the communicator class is busy with some work and the shield is practically off limits
		/// </summary>
		public bool IsBusy
		{
			get { return p_IsBusy; }
			set { if (!p_IsBusy.Equals(value)) { p_IsBusy = value; OnIsBusyChanged(EventArgs.Empty); } }
		}
		/// <summary>
		/// Property evaluated true when the communication channel totally set up
		/// </summary>
		public bool IsConnected { get { return sender.IsProcessing() && receiver.IsProcessing(); } }
		/// <summary>
		/// Event emitted when a command message is received by the messages receiver loop
		/// </summary>
		public event CommandEventHandler CommandReceived;
		/// <summary>
		/// Event emitted when comumnications are initiated
		/// </summary>
		public event CommunicatorEventHandler Connected;
		/// <summary>
		/// Event emitted when comumnications are to be interrupted
		/// </summary>
		public event CommunicatorEventHandler Disconnected;
		/// <summary>
		/// Event emitted when the communicator Is busy register is changed
		/// </summary>
		public event EventHandler IsBusyChanged;
		/// <summary>
		/// Sender class for communication channel instantiated here
		/// </summary>
		public MessageSender sender;
		/// <summary>
		/// Receiver class for the channel instantiated here
		/// </summary>
		public MessageReceiver receiver;
		/// <summary>
		/// Concextually defined within every command, response objects keep track of the command objects 
		/// they are responding to and wait for a response whe needing it
		/// </summary>
		public ConcurrentDictionary<Guid, AsyncAutoResetEvent> commands_awaiting_response;
		/// <summary>
		/// The last response command obtained
		/// </summary>
		public ConcurrentDictionary<Guid, Command> response_commands;
		/// <summary>
		/// Constructor of the communication class of the Communicator hand sets initial conditions for teh memory maps
		/// and the communication IPC
		/// </summary>
		/// <param name="own_signature">Own process signature, SVCs must specify "VS", while GUIs "GUI"</param>
		/// <param name="correspondent_signature">Correspondent process signature, SVCs must specifiy "GUI", wile the GUI for interactions to work must specify "SVC",
		/// but it support VertualShiedlSvc installs in every directory in order to configure many drivers if need be</param>
		public Communicator(string own_signature, string correspondent_signature)
		{
			p_IsBusy = false;
			sender = new MessageSender(own_signature + "Outbox", correspondent_signature + "Ack");
			receiver = new MessageReceiver(correspondent_signature + "Outbox", own_signature + "Ack");
			receiver.MessageReceived += OnCommandMessageReceived;
			commands_awaiting_response = new ConcurrentDictionary<Guid, AsyncAutoResetEvent>();
			response_commands = new ConcurrentDictionary<Guid, Command>();
		}
		/// <summary>
		/// Pro-forma dispose methd to free resources but no disposables are being used so far
		/// </summary>
		public void Dispose()
		{
			sender.DisposeMessageSender();
			receiver.DisposeMessageReceiver();
		}
		/// <summary>
		/// Start communication method setting its IPC up and running
		/// </summary>
		public void StartComms()
		{
			sender.StartProcessing();
			receiver.StartProcessing();
			if (Connected != null)
			{
				Connected();
			}
		}
		/// <summary>
		/// Stop communication and disconnect from the correspondent process communication channels
		/// </summary>
		public void StopComms()
		{
			sender.StopProcessing();
			receiver.StopProcessing();
			if (Disconnected != null)
			{
				Disconnected();
			}
		}
		/// <summary>
		/// Destructor unsubscribing event handler from message received for the communication IPC
		/// </summary>
		~Communicator()
		{
			receiver.MessageReceived -= OnCommandMessageReceived;
		}
		#region Message methods

		/// <summary>
		/// Method to be used to send a command from one process when willing to respond to the correspondent process
		/// </summary>
		/// <param name="commandID">Command to be sent off to the correspondent process</param>
		/// <param name="responseID">The nature of the expected response from the correspondent process</param>
		/// <param name="info">Plain text informational field held by the command object being built and send off to the correspondent process</param>
		/// <returns>Task promise for the command sent off</returns>
		public async Task<Command> SendCommand(CommandIDs commandID, ResponseIDs responseID, string info, int timeout = 100)
		{
			switch (responseID)
			{
				case ResponseIDs.Response1:
				case ResponseIDs.Response2:
				case ResponseIDs.Response3:
					{
						Global.LogEvent(GetType(), new Exception("Invalid Response ID, use SendResponse instead"), showWindow: true, logLineNumbers: true);
						return null;
					}
			}
			Command command = new Command(Guid.NewGuid(), commandID, responseID, info);
			if (command.ResponseRequired)
			{
				AsyncAutoResetEvent resetEvent = new AsyncAutoResetEvent();
				if (!commands_awaiting_response.TryAdd(command.guid, resetEvent))
				{
					// Unexpected behaviour, something wrong, but its OK, we can treat it as a timeout and notify the user maybe with a new dialogue
					Global.LogEvent(GetType(), new Exception($"Command {commandID} with guid {command.guid} has already requested a response {responseID}, send command aborted"),
						showWindow: true, logLineNumbers: true);
					return null;
				}
				else
				{
					Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid} has requested a response {responseID}, sending command", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
				}
			}
			else
			{
				Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, sending command", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
			}
			sender.AddMessageToQueue(command);
			if (command.ResponseRequired)
			{
				Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, waiting response...", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
				bool not_timed_out = false;
				if (timeout > 0)
				{
					Task response_waiter = commands_awaiting_response[command.guid].WaitAsync();
					Task base_waiter = Task.Delay(timeout * 1000);
					await Task.WhenAny(response_waiter, base_waiter);
					Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, response_waiter.IsCompleted {response_waiter.IsCompleted}", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
					Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, base_waiter.IsCompleted {base_waiter.IsCompleted}", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
					if (response_waiter.IsCompleted && (!base_waiter.IsCompleted))
					{
						Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, obtained good response", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
						not_timed_out = true;
					}
				}
				else
				{
					Task response_waiter = commands_awaiting_response[command.guid].WaitAsync();
					await response_waiter;
					Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, response_waiter.IsCompleted {response_waiter.IsCompleted}", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
					if (response_waiter.IsCompleted)
					{
						Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, obtained good response", methodName: "SendCommand", show_line_numbers: !DEBUG_COMSYS);
						not_timed_out = true;
					}
				}
				response_commands.TryRemove(command.guid, out Command c);
				commands_awaiting_response.TryRemove(command.guid, out AsyncAutoResetEvent ev);
				if (!not_timed_out)
					return null;
				else
					return c;
			}
			else
				return command;
		}
		/// <summary>
		/// Method to be used to send a response command to a command given recevired from a correspondent process and requesting a response
		/// </summary>
		/// <param name="originalCommandGuid">Guid of the incoming command to which a response is sought to be send back</param>
		/// <param name="commandID">Command to be sent off to the correspondent process in response to the one received</param>
		/// <param name="responseID">The nature of the expected response from the correspondent process to the command initially sent off by it</param>
		/// <param name="info">Plain text informational field held by the command object being built and send off to the correspondent process</param>
		/// <returns>True if the command object is succesfully built, otheriwse false</returns>
		public bool SendResponse(Guid originalCommandGuid, CommandIDs commandID, ResponseIDs responseID, string info)
		{
			Global.LogEvent(GetType(), $"Sending response (SVC) to {commandID}, {responseID}");
			switch (responseID)
			{
				case ResponseIDs.None:
				case ResponseIDs.Standby_OK:
				case ResponseIDs.Standby_SuccessFail:
				case ResponseIDs.Standby_YesNoCancel:
					{
						Global.LogEvent(GetType(), new Exception("Invalid Response ID, use SendCommand instead"), showWindow: true, logLineNumbers: true);
						return false;
					}
				default:
					{
						Command response = new Command(originalCommandGuid, commandID, responseID, info);
						sender.AddMessageToQueue(response);
						return true;
					}
			}
		}
		/// <summary>
		/// Overload to send response from a command
		/// </summary>
		/// <param name="c">Command instance from which to extract guid and command IDS</param>
		/// <param name="responseID">Requested response type in response to command just received</param>
		/// <param name="info">Informational plain text field for response command</param>
		/// <returns>True if succesful, otherwise false</returns>
		public bool SendResponse(Command c, ResponseIDs responseID, string info) { return SendResponse(c.guid, c.CommandID, responseID, info); }

		/// <summary>
		/// Event handled when a command object is received
		/// </summary>
		/// <param name="message">The received command message bytes</param>
		/// <returns>Task promise for this method</returns>
		protected virtual Task OnCommandMessageReceived(byte[] message)
		{
			Command command = ComSysUtils.Decode<Command>(message);
			Global.LogEvent(GetType(), $"DEBUG Command parsed (SVC): {command.CommandID}, is response {command.IsResponse}", methodName: "OnCommandMessageReceived", show_line_numbers: !DEBUG_COMSYS);
			if (command.IsResponse && commands_awaiting_response.ContainsKey(command.guid))
			{
				return OnResponseCommandReceived(command);
			}
			else if (!command.IsResponse)
			{
				return OnCommandReceived(command);
			}
			else
			{
				Global.LogEvent(GetType(), $"Command {command.CommandID} ({command.guid}) is a response but no awaiting command found");
				return null;
			}
		}
		/// <summary>
		/// Protected method raising an event when a command is receieved
		/// </summary>
		/// <param name="c">The received command</param>
		/// <returns>Task promise for this method</returns>
		protected virtual Task OnCommandReceived(Command c) { if (CommandReceived != null) { return CommandReceived(c); } return Task.Delay(0); }
		/// <summary>
		/// Protected emthod raising an event when a response command is received
		/// </summary>
		/// <param name="c">The received response command</param>
		/// <returns>Task promise for this method</returns>
		protected virtual Task OnResponseCommandReceived(Command c) 
		{
			if (response_commands.TryAdd(c.guid, c))
			{
				// SendCommand may have timed out and dropped its entry since the message was received
				if (commands_awaiting_response.TryGetValue(c.guid, out AsyncAutoResetEvent waiter))
					waiter.Set();
				else
					response_commands.TryRemove(c.guid, out c);
			}
			return Task.Delay(0);
		}
		protected virtual void OnIsBusyChanged(EventArgs e) { if (IsBusyChanged != null) { IsBusyChanged(this, e); } }

		#endregion
		#region IPC messages queue/buffer management

		/// <summary>
		/// Class to manage the communication protocol's inter-process communication channels for some 
		/// sending a command from a service to the GUI that should receive it, updating it as to the current state
		/// of the service and commands that it will influence, the message queue is
		/// </summary>
		public class MessageQueue
		{
			private static int MAX_MESSAGES = 100000;
			private LinkedList<Tuple<Guid, byte[]>> message_queue;
			private object queue_lock;
			/// <summary>
			/// Propert to return access to the current queue size, for debug purposes
			/// </summary>
			public int Count { get { return message_queue.Count;  } }
			/// <summary>
			/// Constructor to the command queue class
			/// </summary>
			public MessageQueue() { message_queue = new LinkedList<Tuple<Guid, byte[]>>(); queue_lock = new object(); }
			/// <summary>
			/// Method to encode and push a message into the queue according to FIFO
			/// </summary>
			/// <typeparam name="T">Type of the message instance to be input in the queue</typeparam>
			/// <param name="message">Instance of the object to be added to the queue</param>
			public void PushMessage<T>(T message)
			{
				if (message_queue.Count > MAX_MESSAGES)
				{
					throw new TooManyMessages($"Message queue tops {MAX_MESSAGES} messages");
				}
				Guid guid = Guid.NewGuid();
				lock (queue_lock)
				{
					message_queue.AddLast(new Tuple<Guid, byte[]>(guid, ComSysUtils.Encode(message)));
				}
			}
			/// <summary>
			/// Method to acknowledge the reception of a command from the GUI
			/// </summary>
			/// <param name="verify_guid">Guid of the message whose reception is to be confirmed</param>
			/// <returns>True if the reception could be confirmed, otherwise false</returns>
			public bool PopMessage(Guid verify_guid)
			{
				lock (queue_lock)
				{
					Guid head_guid = message_queue.First.Value.Item1;
					if (verify_guid == head_guid)
					{
						message_queue.RemoveFirst();
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			/// <summary>
			/// Method to return the guid of the message on top of the queue
			/// </summary>
			/// <returns></returns>
			public Guid TopMessageGuid()
			{
				lock(queue_lock)
				{
					return message_queue.First.Value.Item1;
				}
			}
			/// <summary>
			/// Method to return the top message from the FIFO queue
			/// </summary>
			/// <returns>The message to be read next</returns>
			public byte[] TopMessage()
			{
				lock (queue_lock)
				{
					return message_queue.First.Value.Item2;
				}
			}
		}
		/// <summary>
		/// Class to manage sending commands accross to the GUI to provoke the GUI changing as the state of the shield changes
		/// </summary>
		public class MessageSender
		{
			/// <summary>
			/// AutoResetEvent to control the sending loop and pause it until another commands' responder confirms that the command has arrived and the GUI is doing what it should be doing
			/// </summary>
			public AutoResetEvent send_blocker;
			/// <summary>
			/// Control switch controlling if the sending loop should be ventilating commands from/to the GUI or sitting about moping
			/// </summary>
			public bool processing_switch;
			/// <summary>
			/// Cancelation token source to end the task waiting that implements the non-blocking rolling message sender
			/// </summary>
			public CancellationTokenSource canceler;
			/// <summary>
			/// Message queue instance
			/// </summary>
			public MessageQueue message_queue;
			/// <summary>
			/// Memory map file holding the messages sent to the correspondent process
			/// </summary>
			public MemoryMappedFile sent_messages;
			/// <summary>
			/// Memory map holding the guids of the messages acknowledged by the correspondent process
			/// </summary>
			public MemoryMappedFile marked_guids;
			/// <summary>
			/// Signature for communciations memory channel sender process
			/// </summary>
			public string sender_signature;
			/// <summary>
			/// Signature for communciations memory channel receiver process
			/// </summary>
			public string receiver_signature;
			/// <summary>
			/// Mutex to be used to gate accesss to the send memory map between sender and receiver processes
			/// </summary>
			public CrossProcessMutex send_memory_mutex;
			/// <summary>
			/// Mutex to be used to gate access to the acknowledement memory map between sender and receiver processes
			/// </summary>
			public CrossProcessMutex receipt_acknowledgement_memory_mutex;
			/// <summary>
			/// Last guid received from the receiver process upon message retrieval through the ack memory bufter
			/// </summary>
			public Guid last_guid_from_receiver;
			/// <summary>
			/// Constructor to the commands' sender class
			/// </summary>
			public MessageSender(string sender_main_signature, string receiver_main_signature)
			{
				string GLOBAL_STRING = "Global\\";
				sender_signature = GLOBAL_STRING + sender_main_signature;
				receiver_signature = GLOBAL_STRING + receiver_main_signature;
				send_blocker = new AutoResetEvent(true);
				processing_switch = false;
				canceler = new CancellationTokenSource();
				message_queue = new MessageQueue();
				send_memory_mutex = ComSysUtils.GetMutex(sender_signature + "Mutex");
				receipt_acknowledgement_memory_mutex = ComSysUtils.GetMutex(receiver_signature + "Mutex");
				sent_messages = ComSysUtils.GetMemoryMappedFile(sender_signature, ComSysUtils.MEMORY_MAP_SIZE, send_memory_mutex);
				marked_guids = ComSysUtils.GetMemoryMappedFile(receiver_signature, ComSysUtils.MEMORY_MAP_SIZE, receipt_acknowledgement_memory_mutex);
				if (sent_messages == null || marked_guids == null)
				{
					throw new Exception("Failed to obtain proper memory mapped view accessors");
				}
				void rolling_send_action()
				{
					SendNextMessage();
				}
				void launch()
				{
					LaunchRoller(rolling_send_action, send_blocker);
				}
				Task.Run(launch, canceler.Token);
			}
			/// <summary>
			/// Method to clear the ack memory map
			/// </summary>
			public void ClearMarkedGUIDS()
			{
				bool timed_out = true;
				try
				{
					if (receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						timed_out = false;
						byte[] erroneous_guid = new byte[ComSysUtils.GUID_SIZE]; // this guid can never reply a message, it is the sentinel
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- write to mmf, pre accessor");
						using (MemoryMappedViewAccessor accessor = marked_guids.CreateViewAccessor())
						{
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- write to mmf, post accessor");
							accessor.WriteArray(0, erroneous_guid, 0, ComSysUtils.GUID_SIZE);
							accessor.Write(erroneous_guid.Length, (byte)0);
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- ClearMarkedGUIDS writes to marked guid - {receiver_signature}", $"{new System.Guid(erroneous_guid)}");
						}
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- Dispose accessor\n");
					}	
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "ComSys SVC MessageSender ClearMarkedGUIDS failed, " + e.Message, false, false, false, "ClearMarkedGUIDS", false);
					Global.LogEvent(GetType(), e, append: false, showWindow: true, logLineNumbers: true);
				}
				finally
				{
					if (!timed_out) receipt_acknowledgement_memory_mutex.ReleaseMutex();
				}
			}
			/// <summary>
			/// Clean-up method for the commands sender
			/// </summary>
			public void DisposeMessageSender()
			{
				processing_switch = false;
				send_blocker.Dispose();
			}
			private void LaunchRoller(Action action, AutoResetEvent blocker)
			{
				try
				{
					Task.Delay(1000).Wait();
					while (true)
					{
						canceler.Token.ThrowIfCancellationRequested();
						if (processing_switch)
						{
							blocker.WaitOne();
							Task.Run(action);
						}
						Task.Delay(1).Wait();
					}
				}
				catch (OperationCanceledException e)
				{
					processing_switch = false;
					Global.LogEvent(GetType(), "LaunchRoller operation cancelled, " + e.Message, false, false, false, "LaunchRoller", false);
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "Exception in LaunchRoller, " + e.Message, false, false, false, "LaunchRoller", false);
					if (e.InnerException != null)
					{
						Global.LogEvent(GetType(), "Inner Exception in LaunchRoller, " + e.InnerException.Message, false, false, false, "LaunchRoller", false);
					}
				}
			}
			/// <summary>
			/// Toggle the processing switch that controls if the message sneding loop is or is not running
			/// </summary>
			public void ToggleProcessing() { processing_switch = !processing_switch;  }
			/// <summary>
			/// Start the processing of the message sender
			/// </summary>
			public void StartProcessing() { processing_switch = true; }
			/// <summary>
			/// Stop the processing switch
			/// </summary>
			public void StopProcessing() { processing_switch = false; }
			/// <summary>
			/// Return if the processing switch is on/the loop is running
			/// </summary>
			/// <returns></returns>
			public bool IsProcessing() { return processing_switch; }
			/// <summary>
			/// Method to cancel the messages send rolling task
			/// </summary>
			public void CancelMessageCommunication() { canceler.Cancel();  }
			/// <summary>
			/// Method to add a new message to the queue of messages to be sent across
			/// </summary>
			/// <typeparam name="T">Type of the instance to be added to the message queue for sending to the service</typeparam>
			/// <param name="message">The instance itself to be pushed into the message queue</param>
			public void AddMessageToQueue<T>(T message)
			{
				message_queue.PushMessage(message);
			}
			/// <summary>
			/// Method to remove a message sent across the IPC from the message queue
			/// </summary>
			/// <param name="guid">Guid to verify the message in the queue against. Should be the top of the message queue one</param>
			public bool RemoveMessageFromQueue(Guid guid)
			{
				if (message_queue.PopMessage(guid))
				{
					return true;
				}
				else
				{
					throw new MessageIdMismatch($"Tried to remove a message with guid {guid}, but the message queue head held {message_queue.TopMessageGuid()}");
				}
			}
			/// <summary>
			/// Method to send the next command to be sent accross to the service
			/// </summary>
			public void SendNextMessage()
			{
				if (message_queue.Count > 0)
				{
					if (send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						Guid guid = message_queue.TopMessageGuid();
						byte[] guid_array = guid.ToByteArray();
						using (MemoryMappedViewAccessor accessor = sent_messages.CreateViewAccessor())
						{
							accessor.WriteArray(0, guid_array, 0, ComSysUtils.GUID_SIZE);
							accessor.Write(ComSysUtils.GUID_SIZE, message_queue.TopMessage().Length);
							accessor.WriteArray(ComSysUtils.GUID_SIZE + 4, message_queue.TopMessage(), 0, message_queue.TopMessage().Length);
							accessor.Write(ComSysUtils.GUID_SIZE + 4 + message_queue.TopMessage().Length, (byte)0);
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$"SVC's SendNextMessage writes to sent messages - {sender_signature}",
								$"{new Guid(guid_array)}", $"{message_queue.TopMessage().Length}", System.Text.ASCIIEncoding.ASCII.GetString(message_queue.TopMessage()));
						}
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$"SVC's SendNextMessage Dispose accessor - {sender_signature}\n");
						send_memory_mutex.ReleaseMutex();
						Task.Run(CheckReceipt);
					}
					else
					{
						send_blocker.Set();
						throw new CorrespondentNotResponsive($"Correspondent hogged the 'sent messages box' for {ComSysUtils.TIMEOUT_MS / 1000} seconds");
					}
				}
				else
				{
					send_blocker.Set();
				}
			}
			/// <summary>
			/// Method to check the message receipt in the ack memory buffer
			/// </summary>
			public void CheckReceipt()
			{
				byte[] guid_bytes = new byte[ComSysUtils.GUID_SIZE];
				Guid guid = default;
				bool ack_not_read = false;
				int polling_wait = 10;
				while (!ack_not_read)
				{
					Task.Delay(polling_wait).Wait();
					polling_wait = (int)Math.Min(polling_wait * 2, 1000);
					if (receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						using (MemoryMappedViewAccessor accessor = marked_guids.CreateViewAccessor())
						{
							accessor.ReadArray(0, guid_bytes, 0, ComSysUtils.GUID_SIZE);
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$"SVC's CheckReceipt reads from marked guids - {receiver_signature}", $"{new Guid(guid_bytes)}");
						}
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$"SVC's CheckReceipt Dispose accessor - {receiver_signature}\n");
						guid = new Guid(guid_bytes);
						ack_not_read = !guid.Equals(default(Guid)) && last_guid_from_receiver != guid;
					}
					else
					{
						Global.LogEvent(GetType(), $"CheckReceiver timed out trying to read from receiver", false, false, false, "CheckReceipt", false);
						send_blocker.Set();
						break;
					}
					receipt_acknowledgement_memory_mutex.ReleaseMutex();
				}
				try
				{
					if (ack_not_read)
					{
						try
						{
							if (RemoveMessageFromQueue(guid))
							{
								last_guid_from_receiver = guid;
								ClearMarkedGUIDS();
								send_blocker.Set();
							}
						}
						catch (Exception e)
						{
							Global.LogEvent(GetType(), $"RemoveMessageFromQueue threw exception on received message with guid {guid}, error: {e}, message: {e.Message}",
								false, false, false, "CheckReceipt", false);
							// a stale ack, such as one left from an earlier run: it is passed over and the queue head sent again
							last_guid_from_receiver = guid;
							send_blocker.Set();
						}
					}
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "Reading the guid byte array may have failed, " + e.Message, false, false, false, "CheckReceipt", false);
				}
			}
		}
		/// <summary>
		/// Class to manage receiving commands accross to the GUI to provoke the GUI changing as the state of the shield changes
		/// </summary>
		public class MessageReceiver
		{
			/// <summary>
			/// Sent messages memory map file from service to GUI
			/// </summary>
			public MemoryMappedFile sent_messages;
			/// <summary>
			/// Acknowledge memory map file from GUI to the service
			/// </summary>
			public MemoryMappedFile marked_guids;
			/// <summary>
			/// Mutex controlling access to the send memory map file
			/// </summary>
			public CrossProcessMutex send_memory_mutex;
			/// <summary>
			/// Mutex controlling access to the acknowledgement memory map file
			/// </summary>
			public CrossProcessMutex receipt_acknowledgement_memory_mutex;
			/// <summary>
			/// Process signature string for the service
			/// </summary>
			public string sender_signature;
			/// <summary>
			/// Process signature strings for the GUI
			/// </summary>
			public string receiver_signature;
			/// <summary>
			/// Process control flag for the rolling message receiving function controlling its runability
			/// </summary>
			public bool processing_switch;
			/// <summary>
			/// Cancelation token to cancel the rolling message recoverying task
			/// </summary>
			public CancellationTokenSource canceler;
			/// <summary>
			/// Last received message guid to be compared to ensure stale messages are not acted upon again
			/// </summary>
			public Guid last_read_message_guid;
			/// <summary>
			/// Public event wrapper for the OnMessageReceived protected event
			/// </summary>
			public event MessageEventHandler MessageReceived;
			/// <summary>
			/// Wrapper for the process control flag for thee message received rolling messages recoverying function
			/// </summary>
			public bool Processing_Switch { get { return processing_switch; } set { processing_switch = value; } }
			/// <summary>
			/// Constructor method to set up the MessageReceiver class of the Communicator
			/// </summary>
			/// <param name="sender_main_signature">Sender process signature</param>
			/// <param name="receiver_main_signature">Receiver process signature</param>
			public MessageReceiver(string sender_main_signature, string receiver_main_signature)
			{
				string GLOBAL_STRING = "Global\\";
				sender_signature = GLOBAL_STRING + sender_main_signature;
				receiver_signature = GLOBAL_STRING + receiver_main_signature;
				send_memory_mutex = ComSysUtils.GetMutex(sender_signature + "Mutex");
				receipt_acknowledgement_memory_mutex = ComSysUtils.GetMutex(receiver_signature + "Mutex");
				sent_messages = ComSysUtils.GetMemoryMappedFile(sender_signature, ComSysUtils.MEMORY_MAP_SIZE, send_memory_mutex);
				marked_guids = ComSysUtils.GetMemoryMappedFile(receiver_signature, ComSysUtils.MEMORY_MAP_SIZE, receipt_acknowledgement_memory_mutex);

				processing_switch = false;
				canceler = new CancellationTokenSource();

				void rolling_message_check_action()
				{
					if(ReadMessage(out Guid unused, out byte[] message))
					{
						// a message that cannot be handled is dropped, and the receiver goes on to the next one
						try
						{
							OnMessageReceived(message);
						}
						catch (Exception e)
						{
							Global.LogEvent(GetType(), "ComSys SVC MessageReceiver could not handle a message, " + e.Message, false, false, false, "MessageReceiver", false);
						}
					}
				}
				void launch()
				{
					LaunchRoller(rolling_message_check_action, 1);
				}
				Task.Run(launch, canceler.Token);
			}
			/// <summary>
			/// Method to clear the sent memory map of sent messages
			/// </summary>
			public void ClearSentMessages()
			{
				bool timed_out = true;
				try
				{
					if (send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						timed_out = false;
						using (MemoryMappedViewAccessor accessor = sent_messages.CreateViewAccessor())
						{
							accessor.WriteArray(0, new byte[ComSysUtils.MEMORY_MAP_SIZE], 0, ComSysUtils.MEMORY_MAP_SIZE);
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$" SVC's ClearSentMessages writes to sent messages - {sender_signature}", "[whole buffer wiped]");
						}
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$" SVC's ClearSentMessages Dispose accessor - {sender_signature}\n");
					}
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "ComSys SVC MessageReceiver ClearSentMessages failed, " + e.Message, false, false, false, "ClearSentMessages", false);
					Global.LogEvent(GetType(), e, append: false, showWindow: true, logLineNumbers: true);
				}
				finally
				{
					if (!timed_out) send_memory_mutex.ReleaseMutex();
				}
			}
			/// <summary>
			/// Method to erase the first guid in the sent memory buffer before sending a new guid, so that sent memory buffers are reused
			/// </summary>
			public void EraseSentMessageGUID()
			{
				bool timed_out = true;
				try
				{
					if (send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						timed_out = false;
						byte[] erroneous_guid = new byte[ComSysUtils.GUID_SIZE]; // this guid can never reply a message, it is the sentinel
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- write to mmf, pre accessor");
						using (MemoryMappedViewAccessor accessor = sent_messages.CreateViewAccessor())
						{
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- write to mmf, post accessor");
							accessor.WriteArray(0, erroneous_guid, 0, erroneous_guid.Length);
							accessor.Write(erroneous_guid.Length, (byte)0);
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- EraseSentMessageGUID writes to sent messages - {sender_signature}", $"{new System.Guid(erroneous_guid)}");
						}
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- Dispose accessor\n");
					}
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "ComSys SVC MessageReceiver EraseSentMessageGUID failed, " + e.Message, false, false, false, "EraseSentMessageGUID", false);
					Global.LogEvent(GetType(), e, append: false, showWindow: true, logLineNumbers: true);
				}
				finally
				{
					if (!timed_out) send_memory_mutex.ReleaseMutex();
				}
			}
			/// <summary>
			/// Clean-up method for the message receiver class
			/// </summary>
			public void DisposeMessageReceiver()
			{
				processing_switch = false;
			}
			private void LaunchRoller(Action action, int wait_ms)
			{
				try
				{
					Task.Delay(1000).Wait();
					while (true)
					{
						if (processing_switch)
						{
							Task.Run(action).Wait();
							Task.Delay(wait_ms).Wait();
						}
						Task.Delay(1).Wait();
					}
				}
				catch (OperationCanceledException e)
				{
					processing_switch = false;
					Global.LogEvent(GetType(), "LaunchRoller operation cancelled, " + e.Message, false, false, false, "LaunchRoller", false);
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "Exception in LaunchRoller, " + e.Message, false, false, false, "LaunchRoller", false);
					if (e.InnerException != null)
					{
						Global.LogEvent(GetType(), "Inner Exception in LaunchRoller, " + e.InnerException.Message, false, false, false, "LaunchRoller", false);
					}
				}
			}
			/// <summary>
			/// Method to toggle the processing switch controlling the execution of the message receiver
			/// </summary>
			public void ToggleProcessing() { processing_switch = !processing_switch; }
			/// <summary>
			/// Start processing the communcations rolling data recoverying
			/// </summary>
			public void StartProcessing() { processing_switch = true;  }
			/// <summary>
			/// Stop processing the message receiver
			/// </summary>
			public void StopProcessing() { processing_switch = false;  }
			/// <summary>
			/// Method to check if the message receiver is processing
			/// </summary>
			/// <returns></returns>
			public bool IsProcessing() { return processing_switch;  }
			/// <summary>
			/// Method to cencel the message recieving rolling task
			/// </summary>
			public void CancelMessageCommunication() { canceler.Cancel();  }
			/// <summary>
			/// Method to read a message from the sent messages buffer
			/// </summary>
			/// <param name="message_guid">DOUBLE OUTPUT - message guid to be successfully read</param>
			/// <param name="message">DOUBLE OUTPUT - message read with the reply's guid</param>
			/// <returns>True if the message is read correctly, false otherwise</returns>
			public bool ReadMessage(out Guid message_guid, out byte[] message)
			{
				message = new byte[0];
				message_guid = default(Guid);
				byte[] guid_bytes = new byte[ComSysUtils.GUID_SIZE];
				int message_file_size = 0;
				byte[] message_bytes = new byte[0];
				bool timed_out = false;
				try
				{
					if (!send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						timed_out = true;
						return false;
					}
					using (MemoryMappedViewAccessor accesor = sent_messages.CreateViewAccessor())
					{
						accesor.ReadArray(0, guid_bytes, 0, ComSysUtils.GUID_SIZE);
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage reads from sent messages - {sender_signature}", $"{new Guid(guid_bytes)}");
					}
					ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage Dispose accessor - {sender_signature}\n");
					message_guid = new Guid(guid_bytes);
					// somne time zero: there was nothing to guid to receive ever, stale guid: we read stale data, we expect next up we look for may not be equal but not default
					if (message_guid.Equals(default(Guid))|| last_read_message_guid == message_guid)
					{
						return false;
					}
					last_read_message_guid = message_guid;
					message_file_size = 0;
					using (MemoryMappedViewAccessor accessor = sent_messages.CreateViewAccessor())
					{
						message_file_size = accessor.ReadInt32(ComSysUtils.GUID_SIZE);
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage reads from sent messages - {sender_signature}", $"{message_file_size}");
					}
					ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage Dispose accessor - {sender_signature}\n");
					message_bytes = new byte[message_file_size];
					using (MemoryMappedViewAccessor accessor = sent_messages.CreateViewAccessor())
					{
						accessor.ReadArray(ComSysUtils.GUID_SIZE + 4, message_bytes, 0, message_file_size);
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage reads from sent messages - {sender_signature}", $"{System.Text.ASCIIEncoding.ASCII.GetString(message_bytes)}");
					}
					ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage Dispose accessor - {sender_signature}\n");
					message = message_bytes;
				}
				catch (ArgumentException e)
				{
					Global.LogEvent(GetType(), "ComSys SVC ReadMessage reading the guid byte array may have failed, " + e.Message, false, false, false, "ReadMessage", false);
					Global.LogEvent(GetType(), e, append: false, showWindow: true, logLineNumbers: true);
					return false; // continuues anyway, but no command has been received or if any was the guid was erroneous
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "ComSys SVC ReadMessage reading message failed, " + e.Message, false, false, false, "ReadMessage", false);
					Global.LogEvent(GetType(), e, append: false, showWindow: true, logLineNumbers: true);
					return false; // continuues anyway, but no command has been received 
				}
				finally
				{
					if (!timed_out) send_memory_mutex.ReleaseMutex();
				}
				// we need to return a confirmation of reception of the message no matter how it was parsed, errors are up for the GUI side
				EraseSentMessageGUID();
				ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
					$"SVC's ReadMessage writes to marked guids - {receiver_signature} - post EraseSentMessageGUID");
				try
				{
					ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
						$"SVC's ReadMessage writes to marked guids - {receiver_signature} - post try");
					if (receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
					{
						ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
							$"SVC's ReadMessage writes to marked guids - {receiver_signature} - post mutex lock");
						try
						{
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- write to mmf, pre accessor");
							using (MemoryMappedViewAccessor accessor = marked_guids.CreateViewAccessor())
							{
								ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- write to mmf, post accessor");
								accessor.WriteArray(0, guid_bytes, 0, guid_bytes.Length);
								accessor.Write(guid_bytes.Length, (byte)0);
								ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- ReadMessage writes to marked guids - {receiver_signature}", $"{new System.Guid(guid_bytes)}");
							}
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} -SVC- Dispose accessor\n");
						}
						catch (Exception e)
						{
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$"SVC's ReadMessage writes to marked guids - {receiver_signature} -  exited in catch clause - {e.Message}");
						}
						finally
						{
							ComSysUtils.SafeWriteToMemoryMapDebugLog($"-----{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK")} " +
								$"SVC's ReadMessage writes to marked guids - {receiver_signature} -  exited in the finally clause");
						}
					}
					else
					{
						timed_out = true;
					}
				}
				catch (Exception e)
				{
					Global.LogEvent(GetType(), "ComSys SVC ReadMessage writing acknowledgment failed, " + e.Message, false, false, false, "ReadMessage", false);
					Global.LogEvent(GetType(), e, append: false, showWindow: true, logLineNumbers: true);
				}
				finally
				{
					if (!timed_out) receipt_acknowledgement_memory_mutex.ReleaseMutex();
				}
				return true;
			}
			protected virtual void OnMessageReceived(byte[] message) { if (MessageReceived != null) { MessageReceived(message); } }
		}
		#endregion
	}
}
