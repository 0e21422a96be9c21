using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RensaRix.Shared;
using LinkedListNode = System.Collections.Generic.LinkedListNode<System.Tuple<System.Guid, byte[]>>;

namespace SolnoTia.Backend
{
    public class Communicator
    {
        public static class ComSysUtils
        {
            public static readonly int MEMORY_MAP_SIZE = 10 * 1024 * 1024; // size of the memory map
            public static readonly int GUID_SIZE = 16;
            public static int TIMEOUT_MS = 60_000;
            private static object debug_lock = new object();

            public static CrossProcessMutex GetMutex(string mutex_name, bool initially_owned = false)
            {
                if (Platform.IsLinux)
                {
                    return new CrossProcessMutex(mutex_name);
                }
                if (Mutex.TryOpenExisting(mutex_name, out Mutex retrievedMutex))
                {
                    return retrievedMutex;
                }

                var mutexSecurity = new MutexSecurity();
                mutexSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow));
                retrievedMutex = new Mutex(initially_owned, mutex_name, out var created, mutexSecurity);
                if (initially_owned && !created)
                {
                    retrievedMutex.WaitOne();
                }
                return retrievedMutex;
            }

            public static MemoryMappedFile GetMemoryMappedFile(string map_name, int size, CrossProcessMutex mutex, bool clean_start = false)
            {
                try
                {
                    mutex.WaitOne();
                    if (Platform.IsLinux)
                    {
                        return CrossProcessMap.CreateOrOpen(map_name, size);
                    }
                    MemoryMappedFileSecurity security = new MemoryMappedFileSecurity();
                    security.AddAccessRule(
                        new AccessRule<MemoryMappedFileRights>(
                            new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                            MemoryMappedFileRights.FullControl,
                            AccessControlType.Allow
                        )
                    );

                    MemoryMappedFile memory_mapped_file;
                    try
                    {
                        memory_mapped_file = MemoryMappedFile.OpenExisting(
                            map_name,
                            MemoryMappedFileRights.FullControl,
                            HandleInheritability.Inheritable
                        );
                        if (clean_start)
                        {
                            using (MemoryMappedViewAccessor view_accessor = memory_mapped_file.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Write))
                            {
                                view_accessor.WriteArray(0, new byte[size], 0, size);
                            }
                        }
                        return memory_mapped_file;
                    }
                    catch (Exception e)
                    {
                        Global.LogEvent(typeof(ComSysUtils), $"Memory mapped file of name {map_name} does not exist, continuing with CreateOrOpen, error: {e} {e.Message}");
                    }
                    memory_mapped_file = MemoryMappedFile.CreateOrOpen(
                        map_name,
                        size,
                        MemoryMappedFileAccess.ReadWrite,
                        MemoryMappedFileOptions.DelayAllocatePages,
                        security,
                        HandleInheritability.Inheritable
                    );

                    if (clean_start)
                    {
                        using (MemoryMappedViewAccessor view_accessor = memory_mapped_file.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Write))
                        {
                            view_accessor.WriteArray(0, new byte[size], 0, size);
                        }
                    }
                    return memory_mapped_file;
                }
                catch (Exception e)
                {
                    Global.LogEvent(typeof(ComSysUtils), $"Getting the memory mapped view accessor {map_name} of size {size} failed with message {e.Message}");
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
                return null;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void SafeWriteToMemoryMapDebugLog(params string[] logs)
            {
                return;
            }

            public static T Decode<T>(byte[] JsonStringByteArray)
            {
                // check that T is serializable
                if (!typeof(T).IsSerializable)
                {
                    throw new ArgumentException($"Type {typeof(T)} is not serializable.");
                }

                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(JsonStringByteArray));
            }

            public static byte[] Encode<T>(T data)
            {
                try
                {
                    // check that T is serializable
                    if (!typeof(T).IsSerializable)
                    {
                        throw new ArgumentException($"Type {typeof(T)} is not serializable.");
                    }

                    return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
                }
                catch
                {
                    return new byte[0];
                }
            }
        }

        public class MessageQueue
        {
            static int MAX_MESSAGES = 100_000;
            LinkedList<Tuple<Guid, byte[]>> message_queue;
            object queue_lock;

            public int Count { get => message_queue.Count; }

            public MessageQueue()
            {
                this.message_queue = new LinkedList<Tuple<Guid, byte[]>>();
                this.queue_lock = new object();
            }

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

            public bool PopMessage(Guid verify_guid)
            {
                lock (queue_lock)
                {
                    Guid top_guid = this.message_queue.First.Value.Item1;
                    if (verify_guid == top_guid)
                    {
                        this.message_queue.RemoveFirst();
                        return true;
                    }
                }
                return false;
            }

            public Guid TopMessageGuid()
            {
                lock (queue_lock)
                {
                    return message_queue.First.Value.Item1;
                }
            }

            public byte[] TopMessage()
            {
                lock (queue_lock)
                {
                    return message_queue.First.Value.Item2;
                }
            }
        }

        public class MessageSender
        {
            // Write logic
            public AutoResetEvent send_blocker;
            public bool processing_switch;
            public CancellationTokenSource canceler;
            public MessageQueue message_queue;
            public MemoryMappedFile sent_messages;
            public MemoryMappedFile marked_guids;
            public string sender_signature;
            public string receiver_signature;
            public CrossProcessMutex send_memory_mutex;
            public CrossProcessMutex receipt_acknowledgement_memory_mutex;
            public Guid last_guid_from_receiver;

            public MessageSender(string sender_main_signature, string receiver_main_signature)
            {
                string sender_namespace = @"Global\";
                this.sender_signature = sender_namespace + sender_main_signature;
                this.receiver_signature = sender_namespace + receiver_main_signature;
                this.send_blocker = new AutoResetEvent(true);
                this.processing_switch = false;
                this.canceler = new CancellationTokenSource();
                this.message_queue = new MessageQueue();

                this.send_memory_mutex = ComSysUtils.GetMutex(sender_signature + "Mutex");
                this.receipt_acknowledgement_memory_mutex = ComSysUtils.GetMutex(receiver_signature + "Mutex");

                this.sent_messages = ComSysUtils.GetMemoryMappedFile(sender_signature, ComSysUtils.MEMORY_MAP_SIZE, send_memory_mutex);
                this.marked_guids = ComSysUtils.GetMemoryMappedFile(receiver_signature, ComSysUtils.MEMORY_MAP_SIZE, receipt_acknowledgement_memory_mutex);
                if (this.sent_messages == null || this.marked_guids == null)
                {
                    throw new Exception("Failed to obtain proper memory mapped view accessors");
                }

                Action rolling_send_action = () => SendNextMessage();
                Task.Run(() => LaunchRoller(rolling_send_action, send_blocker), canceler.Token);
            }

            public void ClearMarkedGUIDS()
            {
                bool timed_out = true;
                try
                {
                    if (this.receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                    {
                        timed_out = false;
                        byte[] write_guid_array = new byte[ComSysUtils.GUID_SIZE];
                        using (var view_accessor = this.marked_guids.CreateViewAccessor())
                        {
                            view_accessor.WriteArray(0, write_guid_array, 0, write_guid_array.Length);
                            view_accessor.Write(write_guid_array.Length, (byte)0);
                            ComSysUtils.SafeWriteToMemoryMapDebugLog(
                                "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " -UI- ClearMarkedGUIDS writes to marked guid - " + this.receiver_signature,
                                $"{new Guid(write_guid_array)}"
                            );
                        }
                        ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " -UI- Dispose accessor\n");
                    }
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "ComSys UI MessageSender ClearMarkedGUIDS failed, " + e.Message);
                    Global.LogEvent(GetType(), e, false, true, true);
                }
                finally
                {
                    if (!timed_out) this.receipt_acknowledgement_memory_mutex.ReleaseMutex();
                }
            }

            public void DisposeMessageSender()
            {
                this.processing_switch = false;
                this.ClearMarkedGUIDS();
                this.send_blocker.Dispose();
            }

            // the roller is an actor, capable of blocking if told to do his thing
            // repeats an action each time the blocker is released
            // done in its own task, thus not blocking the dispatcher
            private void LaunchRoller(Action action, AutoResetEvent blocker)
            {
                try
                {
                    Task.Delay(1000).Wait();
                    while (true)
                    {
                        // cancellation "blocker", launches CancellationException if CancellationRequest has been issued
                        canceler.Token.ThrowIfCancellationRequested();

                        if (this.processing_switch)
                        {
                            blocker.WaitOne();
                            // a send that fails (CorrespondentNotResponsive) is tried again on the next turn
                            try { Task.Run(action).Wait(); }
                            catch (AggregateException e) { Global.LogEvent(GetType(), "Exception in LaunchRoller, " + e.InnerException.Message); }
                        }

                        Task.Delay(1).Wait();
                    }
                }
                catch (OperationCanceledException e)
                {
                    this.processing_switch = false;
                    Global.LogEvent(GetType(), "LaunchRoller operation cancelled, " + e.Message);
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "Exception in LaunchRoller, " + e.Message);
                    if (e.InnerException != null)
                    {
                        Global.LogEvent(GetType(), "Inner Exception in LaunchRoller, " + e.InnerException.Message);
                    }
                }
            }

            public void ToggleProcessing() { this.processing_switch = !this.processing_switch; }
            public void StartProcessing() { this.processing_switch = true; }
            public void StopProcessing() { this.processing_switch = false; }
            public bool IsProcessing() { return this.processing_switch; }

            public void CancelMessageCommunication()
            {
                this.canceler.Cancel();
            }

            public void AddMessageToQueue<T>(T message)
            {
                this.message_queue.PushMessage<T>(message);
            }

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

            public void SendNextMessage()
            {
                if (this.message_queue.Count > 0)
                {
                    if (this.send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                    {
                        Guid guid = message_queue.TopMessageGuid();
                        byte[] guid_write_array = guid.ToByteArray();

                        using (var view_accessor = this.sent_messages.CreateViewAccessor())
                        {
                            view_accessor.WriteArray(0, guid_write_array, 0, ComSysUtils.GUID_SIZE);
                            view_accessor.Write(ComSysUtils.GUID_SIZE, message_queue.TopMessage().Length);
                            view_accessor.WriteArray(ComSysUtils.GUID_SIZE + 4, message_queue.TopMessage(), 0, message_queue.TopMessage().Length);
                            view_accessor.Write(ComSysUtils.GUID_SIZE + 4 + message_queue.TopMessage().Length, (byte)0); // null terminator
                            ComSysUtils.SafeWriteToMemoryMapDebugLog(
                                "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's SendNextMessage writes to sent messages - " + this.sender_signature,
                                $"{new Guid(guid_write_array)}",
                                $"{message_queue.TopMessage().Length}",
                                $"{Encoding.ASCII.GetString(message_queue.TopMessage())}"
                            );
                        }
                        ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's SendNextMessage Dispose accessor - " + this.sender_signature + "\n");

                        this.send_memory_mutex.ReleaseMutex();
                        // non-blocking
                        Task.Run(() => this.CheckReceipt());

                        return;
                    }
                    else
                    {
                        this.send_blocker.Set();
                        throw new CorrespondentNotResponsive($"Correspondent hogged the 'sent messages box' for {ComSysUtils.TIMEOUT_MS / 1000} seconds");
                    }
                }

                this.send_blocker.Set();
            }

            public void CheckReceipt()
            {
                byte[] guid_read_buffer = new byte[ComSysUtils.GUID_SIZE];
                Guid myReadGuid = new Guid();
                bool equal = false;
                bool timed_out = false;

                int wait_ms = 10;
                while (!equal)
                {
                    Task.Delay(wait_ms).Wait();
                    wait_ms = Math.Min(wait_ms * 2, 1000);

                    try
                    {
                        if (this.receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                        {
                            using (var view_accessor = this.marked_guids.CreateViewAccessor())
                            {
                                view_accessor.ReadArray(0, guid_read_buffer, 0, ComSysUtils.GUID_SIZE);
                            }

                            myReadGuid = new Guid(guid_read_buffer);
                            equal = !myReadGuid.Equals(new Guid()) && last_guid_from_receiver != myReadGuid;
                        }
                        else
                        {
                            Global.LogEvent(GetType(), "CheckReceiver timed out trying to read from receiver");
                            timed_out = true;
                            this.send_blocker.Set();
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Global.LogEvent(GetType(), $"CheckReceipt threw exception in backed-off reading, message: {e.Message}, error: {e}");
                    }
                    finally
                    {
                        if (!timed_out) this.receipt_acknowledgement_memory_mutex.ReleaseMutex();
                    }
                }

                try
                {
                    if (equal)
                    {
                        try
                        {
                            if (RemoveMessageFromQueue(myReadGuid))
                            {
                                last_guid_from_receiver = myReadGuid;
                                this.ClearMarkedGUIDS();
                                this.send_blocker.Set();
                            }
                        }
                        catch (Exception e)
                        {
                            Global.LogEvent(GetType(), $"RemoveMessageFromQueue threw exception on received message with guid {myReadGuid}, error: {e}, message: {e.Message}");
                            // a stale ack, such as one left from an earlier run: it is passed over and the queue head sent again
                            last_guid_from_receiver = myReadGuid;
                            this.send_blocker.Set();
                        }
                    }
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "Reading the guid byte array may have failed, " + e.Message);
                }
            }
        }

        public class MessageReceiver
        {
            // Read logic
            public MemoryMappedFile sent_messages;
            public MemoryMappedFile marked_guids;
            public CrossProcessMutex send_memory_mutex;
            public CrossProcessMutex receipt_acknowledgement_memory_mutex;
            public string sender_signature;
            public string receiver_signature;
            public bool processing_switch;
            public CancellationTokenSource canceler;
            public Guid last_read_message_guid;

            public event MessageEventHandler MessageReceived;

            public bool Processing_Switch
            {
                get { return processing_switch; }
                set { processing_switch = value; }
            }

            public MessageReceiver(string sender_main_signature, string receiver_main_signature)
            {
                string sender_namespace = @"Global\";
                this.sender_signature = sender_namespace + sender_main_signature;
                this.receiver_signature = sender_namespace + receiver_main_signature;

                this.send_memory_mutex = ComSysUtils.GetMutex(sender_signature + "Mutex");
                this.receipt_acknowledgement_memory_mutex = ComSysUtils.GetMutex(receiver_signature + "Mutex");

                this.sent_messages = ComSysUtils.GetMemoryMappedFile(sender_signature, ComSysUtils.MEMORY_MAP_SIZE, send_memory_mutex);
                this.marked_guids = ComSysUtils.GetMemoryMappedFile(receiver_signature, ComSysUtils.MEMORY_MAP_SIZE, receipt_acknowledgement_memory_mutex);

                this.processing_switch = false;
                this.canceler = new CancellationTokenSource();

                // a message that cannot be handled is dropped, and the receiver goes on to the next one
                Action rolling_message_check_action = () =>
                {
                    if (ReadMessage(out Guid guid, out byte[] message))
                    {
                        try { OnMessageReceived(message); }
                        catch (Exception e) { Global.LogEvent(GetType(), "ComSys UI MessageReceiver could not handle a message, " + e.Message); }
                    }
                };
                Task.Run(() => LaunchRoller(rolling_message_check_action, 1), canceler.Token);
            }

            public void ClearSentMessages()
            {
                bool timed_out = true;
                try
                {
                    // possible lock here
                    if (this.send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                    {
                        timed_out = false;
                        using (var view_accessor = this.sent_messages.CreateViewAccessor())
                        {
                            view_accessor.WriteArray(0, new byte[ComSysUtils.MEMORY_MAP_SIZE], 0, ComSysUtils.MEMORY_MAP_SIZE);
                            ComSysUtils.SafeWriteToMemoryMapDebugLog(
                                "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's ClearSentMessages writes to sent messages - " + this.sender_signature,
                                $"[whole buffer wiped]"
                            );
                        }
                        ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's ClearSentMessages Dispose accessor - " + this.sender_signature + "\n");
                    }
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "ComSys UI MessageReceiver ClearSentMessages failed, " + e.Message);
                    Global.LogEvent(GetType(), e, false, true, true);
                }
                finally
                {
                    if (!timed_out) this.send_memory_mutex.ReleaseMutex();
                }
            }

            public void EraseSentMessageGUID()
            {
                bool timed_out = true;
                try
                {
                    // possible lock here
                    if (this.send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                    {
                        timed_out = false;
                        byte[] write_guid_array = new byte[ComSysUtils.GUID_SIZE];
                        using (var view_accessor = this.sent_messages.CreateViewAccessor())
                        {
                            view_accessor.WriteArray(0, write_guid_array, 0, write_guid_array.Length);
                            view_accessor.Write(write_guid_array.Length, (byte)0);
                            ComSysUtils.SafeWriteToMemoryMapDebugLog(
                                "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " -UI- EraseSentMessageGUID writes to sent messages - " + this.sender_signature,
                                $"{new Guid(write_guid_array)}"
                            );
                        }
                        ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " -UI- Dispose accessor\n");
                    }
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "ComSys UI MessageReceiver EraseSentMessageGUID failed, " + e.Message);
                    Global.LogEvent(GetType(), e, false, true, true);
                }
                finally
                {
                    if (!timed_out) this.send_memory_mutex.ReleaseMutex();
                }
            }

            // only dispose the receiver on shutdown
            // otherwise, simply issue a cancel
            public void DisposeMessageReceiver()
            {
                this.processing_switch = false;
                this.ClearSentMessages();
            }

            // the roller is an actor, capable of blocking if told to do his thing
            // repeats an action once every wait_ms milliseconds
            // done in its own task, thus not blocking the dispatcher
            private void LaunchRoller(Action action, int wait_ms)
            {
                try
                {
                    Task.Delay(1000).Wait();
                    while (true)
                    {
                        if (this.processing_switch)
                        {
                            Task.Run(action).Wait();
                            Task.Delay(wait_ms).Wait();
                        }
                        Task.Delay(1).Wait();
                    }
                }
                catch (OperationCanceledException e)
                {
                    this.processing_switch = false;
                    Global.LogEvent(GetType(), "LaunchRoller operation cancelled, " + e.Message);
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "Exception in LaunchRoller, " + e.Message);
                    if (e.InnerException != null)
                    {
                        Global.LogEvent(GetType(), "Inner Exception in LaunchRoller, " + e.InnerException.Message);
                    }
                }
            }

            public void ToggleProcessing() { this.processing_switch = !this.processing_switch; }
            public void StartProcessing() { this.processing_switch = true; }
            public void StopProcessing() { this.processing_switch = false; }
            public bool IsProcessing() { return this.processing_switch; }

            public void CancelMessageCommunication()
            {
                this.canceler.Cancel();
            }

            public bool ReadMessage(out Guid message_guid, out byte[] message)
            {
                message = new byte[0];
                message_guid = new Guid();
                byte[] guid_read_buffer = new byte[ComSysUtils.GUID_SIZE];
                bool timed_out = false;

                // *always* reading from the buffer, no matter what
                try
                {
                    // possible lock here
                    if (!this.send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                    {
                        timed_out = true;
                        return false;
                    }

                    using (var view_accessor = this.sent_messages.CreateViewAccessor())
                    {
                        view_accessor.ReadArray(0, guid_read_buffer, 0, ComSysUtils.GUID_SIZE);
                    }

                    message_guid = new Guid(guid_read_buffer);

                    if (message_guid.Equals(new Guid()) || last_read_message_guid == message_guid)
                    {
                        return false;
                    }

                    last_read_message_guid = message_guid;

                    int message_length = 0;
                    using (var view_accessor = this.sent_messages.CreateViewAccessor())
                    {
                        message_length = view_accessor.ReadInt32(ComSysUtils.GUID_SIZE);
                        ComSysUtils.SafeWriteToMemoryMapDebugLog(
                            "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's ReadMessage reads from sent messages - " + this.sender_signature,
                            $"{message_length}"
                        );
                    }
                    ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's ReadMessage Dispose accessor - " + this.sender_signature + "\n");

                    byte[] message_read_buffer = new byte[message_length];
                    using (var view_accessor = this.sent_messages.CreateViewAccessor())
                    {
                        view_accessor.ReadArray(ComSysUtils.GUID_SIZE + 4, message_read_buffer, 0, message_length);
                        ComSysUtils.SafeWriteToMemoryMapDebugLog(
                            "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's ReadMessage reads from sent messages - " + this.sender_signature,
                            $"{Encoding.ASCII.GetString(message_read_buffer)}"
                        );
                    }
                    ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " UI's ReadMessage Dispose accessor - " + this.sender_signature + "\n");

                    message = message_read_buffer;
                }
                catch (ArgumentException e)
                {
                    Global.LogEvent(GetType(), "ComSys UI ReadMessage reading the guid byte array may have failed");
                    Global.LogEvent(GetType(), e, false, true, true);
                    return false;
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "ComSys UI ReadMessage reading message failed, " + e.Message);
                    Global.LogEvent(GetType(), e, false, true, true);
                    return false;
                }
                finally
                {
                    if (!timed_out) this.send_memory_mutex.ReleaseMutex();
                }

                this.EraseSentMessageGUID();

                // transmitting back the last recorded guid
                // done under the protection of the receipt_acknowledgement mutex
                // note that sender_signature is read (they guarantee sender_signature)
                // and this.sender_signature is written to (as guaranteed by this.method)
                try
                {
                    // possible lock here
                    if (this.receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                    {
                        using (var view_accessor = this.marked_guids.CreateViewAccessor())
                        {
                            view_accessor.WriteArray(0, guid_read_buffer, 0, guid_read_buffer.Length);
                            view_accessor.Write(guid_read_buffer.Length, (byte)0);
                            ComSysUtils.SafeWriteToMemoryMapDebugLog(
                                "-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " -UI- ReadMessage writes to marked guids - " + this.receiver_signature,
                                $"{new Guid(guid_read_buffer)}"
                            );
                        }
                        ComSysUtils.SafeWriteToMemoryMapDebugLog("-----" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffffK") + " -UI- Dispose accessor\n");
                    }
                    else
                    {
                        timed_out = true;
                    }
                }
                catch (Exception e)
                {
                    Global.LogEvent(GetType(), "ComSys UI ReadMessage writing acknowledgment failed, " + e.Message);
                    Global.LogEvent(GetType(), e, false, true, true);
                }
                finally
                {
                    if (!timed_out) this.receipt_acknowledgement_memory_mutex.ReleaseMutex();
                }

                return true;
            }

            protected virtual void OnMessageReceived(byte[] message)
            {
                MessageReceived?.Invoke(message);
            }
        }

        private bool p_IsBusy;
        public MessageSender sender;
        public MessageReceiver receiver;

        public ConcurrentDictionary<Guid, AsyncAutoResetEvent> commands_awaiting_response;
        public ConcurrentDictionary<Guid, Command> response_commands;

        private static readonly bool DEBUG_COMSYS = File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\netstandard.dll");

        public event CommandEventHandler CommandReceived;
        public event CommunicatorEventHandler Connected;
        public event CommunicatorEventHandler Disconnected;
        public event EventHandler IsBusyChanged;

        public bool IsBusy
        {
            get => p_IsBusy;
            set
            {
                if (!p_IsBusy.Equals(value))
                {
                    p_IsBusy = value;
                    OnIsBusyChanged(EventArgs.Empty);
                }
            }
        }
        public bool IsConnected { get => sender.IsProcessing() && receiver.IsProcessing(); }

        public Communicator(string own_signature, string correspondent_signature)
        {
            this.p_IsBusy = false;
            this.sender = new MessageSender(own_signature + "Outbox", correspondent_signature + "Ack");
            this.receiver = new MessageReceiver(correspondent_signature + "Outbox", own_signature + "Ack");
            receiver.MessageReceived += OnCommandMessageReceived;
            this.commands_awaiting_response = new ConcurrentDictionary<Guid, AsyncAutoResetEvent>();
            this.response_commands = new ConcurrentDictionary<Guid, Command>();
        }

        public void Dispose()
        {
            this.sender.DisposeMessageSender();
            this.receiver.DisposeMessageReceiver();
        }

        public void StartComms()
        {
            this.sender.StartProcessing();
            this.receiver.StartProcessing();
            Connected?.Invoke();
        }

        public void StopComms()
        {
            this.sender.StopProcessing();
            this.receiver.StopProcessing();
            Disconnected?.Invoke();
        }

        ~Communicator()
        {
            receiver.MessageReceived -= OnCommandMessageReceived;
        }

        public async Task<Command> SendCommand(CommandIDs commandID, ResponseIDs responseID, string info, int timeout = 100)
        {
            switch (responseID)
            {
                case ResponseIDs.Response1:
                case ResponseIDs.Response2:
                case ResponseIDs.Response3:
                    Global.LogEvent(GetType(), new Exception("Invalid Response ID, use SendResponse instead"), false, true, true);
                    return null;
                default:
                    break;
            }

            Command command = new Command(Guid.NewGuid(), commandID, responseID, info);
            IsBusy = command.ResponseRequired;

            if (command.ResponseRequired)
            {
                AsyncAutoResetEvent response_waiter = new AsyncAutoResetEvent();

                if (!commands_awaiting_response.TryAdd(command.guid, response_waiter))
                {
                    Global.LogEvent(GetType(), new Exception(
                        $"Command {commandID} with guid {command.guid} has already requested a response {responseID}, send command aborted"),
                        false, true, true);
                    return null;
                }
                Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid} has requested a response {responseID}, sending command", false, false, false, "SendCommand", !DEBUG_COMSYS);
            }
            else
            {
                Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, sending command", false, false, false, "SendCommand", !DEBUG_COMSYS);
            }

            sender.AddMessageToQueue(command);

            if (command.ResponseRequired)
            {
                Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, waiting response...", false, false, false, "SendCommand", !DEBUG_COMSYS);
                bool not_timed_out = false;
                if (timeout > 0)
                {
                    Task response_waiter = commands_awaiting_response[command.guid].WaitAsync();
                    Task base_waiter = Task.Delay(timeout * 1000);

                    Task.WhenAny(response_waiter, base_waiter).Wait();

                    IsBusy = false;

                    Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, response_waiter.IsCompleted {response_waiter.IsCompleted}", false, false, false, "SendCommand", !DEBUG_COMSYS);
                    Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, base_waiter.IsCompleted {base_waiter.IsCompleted}", false, false, false, "SendCommand", !DEBUG_COMSYS);
                    if (response_waiter.IsCompleted && !base_waiter.IsCompleted)
                    {
                        Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, obtained good response", false, false, false, "SendCommand", !DEBUG_COMSYS);
                        not_timed_out = true;
                    }
                }
                else
                {
                    var response_waiter = commands_awaiting_response[command.guid].WaitAsync();
                    await response_waiter;
                    IsBusy = false;
                    Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, response_waiter.IsCompleted {response_waiter.IsCompleted}", false, false, false, "SendCommand", !DEBUG_COMSYS);
                    if (response_waiter.IsCompleted)
                    {
                        Global.LogEvent(GetType(), $"DEBUG Command {commandID} with guid {command.guid}, obtained good response", false, false, false, "SendCommand", !DEBUG_COMSYS);
                        not_timed_out = true;
                    }
                }

                response_commands.TryRemove(command.guid, out Command r_message);
                commands_awaiting_response.TryRemove(command.guid, out AsyncAutoResetEvent killme);

                if (not_timed_out)
                {
                    // returns a null message if no response has been obtained
                    return r_message;
                }
                else
                {
                    return null;
                }
            }

            return command;
        }

        public bool SendResponse(Guid originalCommandGuid, CommandIDs commandID, ResponseIDs responseID, string info)
        {
            Global.LogEvent(GetType(), $"Sending response (UI) to {commandID}, {responseID}");
            switch (responseID)
            {
                case ResponseIDs.None:
                case ResponseIDs.Standby_OK:
                case ResponseIDs.Standby_SuccessFail:
                case ResponseIDs.Standby_YesNoCancel:
                    Global.LogEvent(GetType(), new Exception("Invalid Response ID, use SendCommand instead"), false, true, true);
                    return false;
                default:
                    break;
            }

            Command command = new Command(originalCommandGuid, commandID, responseID, info);
            sender.AddMessageToQueue(command);

            return true;
        }

        public bool SendResponse(Command c, ResponseIDs responseID, string info)
        {
            return SendResponse(c.guid, c.CommandID, responseID, info);
        }

        public string ShowMemoryMap()
        {
            string show = "";

            show += sender.sender_signature + "\n";
            try
            {
                byte[] sent_messages = new byte[ComSysUtils.MEMORY_MAP_SIZE];

                if (this.sender.send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                {
                    using (var view_accessor = this.sender.sent_messages.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
                    {
                        view_accessor.ReadArray(0, sent_messages, 0, ComSysUtils.MEMORY_MAP_SIZE);
                    }
                }

                string rawFileContent = Encoding.ASCII.GetString(sent_messages);
                show += rawFileContent.Substring(0, 8192);
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), "ComSys UI ShowMemoryMap failed on " + sender.sender_signature + ", " + e.Message);
                Global.LogEvent(GetType(), e, false, true, true);
            }
            finally
            {
                sender.send_memory_mutex.ReleaseMutex();
            }

            show += "\n\n" + sender.receiver_signature + "\n";
            try
            {
                byte[] marked_guids = new byte[ComSysUtils.GUID_SIZE];

                if (this.sender.receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                {
                    using (var view_accessor = this.sender.marked_guids.CreateViewAccessor(0, ComSysUtils.GUID_SIZE, MemoryMappedFileAccess.Read))
                    {
                        view_accessor.ReadArray(0, marked_guids, 0, ComSysUtils.GUID_SIZE);
                    }
                }
                Guid guid = new Guid(marked_guids);
                show += guid.ToString();
            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), "ComSys UI ShowMemoryMap failed on " + sender.receiver_signature + ", " + e.Message);
                Global.LogEvent(GetType(), e, false, true, true);
            }
            finally
            {
                sender.receipt_acknowledgement_memory_mutex.ReleaseMutex();
            }

            show += "\n\n" + receiver.sender_signature + "\n";
            try
            {
                byte[] sent_messages = new byte[ComSysUtils.MEMORY_MAP_SIZE];

                if (this.receiver.send_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                {
                    using (var view_accessor = this.receiver.sent_messages.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
                    {
                        view_accessor.ReadArray(0, sent_messages, 0, ComSysUtils.MEMORY_MAP_SIZE);
                    }
                }
                string rawFileContent = Encoding.ASCII.GetString(sent_messages);
                show += rawFileContent.Substring(0, 8192);

            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), "ComSys UI ShowMemoryMap failed on " + receiver.sender_signature + ", " + e.Message);
                Global.LogEvent(GetType(), e, false, true, true);
            }
            finally
            {
                receiver.send_memory_mutex.ReleaseMutex();
            }

            show += "\n\n" + receiver.receiver_signature + "\n";
            try
            {
                byte[] marked_guids = new byte[ComSysUtils.GUID_SIZE];

                if (this.receiver.receipt_acknowledgement_memory_mutex.WaitOne(ComSysUtils.TIMEOUT_MS))
                {
                    using (var view_accessor = this.receiver.marked_guids.CreateViewAccessor(0, ComSysUtils.GUID_SIZE, MemoryMappedFileAccess.Read))
                    {
                        view_accessor.ReadArray(0, marked_guids, 0, ComSysUtils.GUID_SIZE);
                    }
                }
                Guid guid = new Guid(marked_guids);
                show += guid.ToString();

            }
            catch (Exception e)
            {
                Global.LogEvent(GetType(), "ComSys UI ShowMemoryMap failed on " + receiver.receiver_signature + ", " + e.Message);
                Global.LogEvent(GetType(), e, false, true, true);
            }
            finally
            {
                receiver.receipt_acknowledgement_memory_mutex.ReleaseMutex();
            }

            return show;
        }

        protected virtual Task OnCommandMessageReceived(byte[] message)
        {
            Command command = ComSysUtils.Decode<Command>(message);
            Global.LogEvent(GetType(), $"DEBUG Command parsed (UI): {command.CommandID}, is response {command.IsResponse}", false, false, false, "OnCommandMessageReceived", !DEBUG_COMSYS);
            // setting this property to false will stop the prog bar from showing
            IsBusy = false;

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
            }
            return null;
        }

        protected virtual Task OnCommandReceived(Command c)
        {
            if (CommandReceived != null)
            {
                return CommandReceived.Invoke(c);
            }
            return Task.Delay(0);
        }

        protected virtual Task OnResponseCommandReceived(Command c)
        {
            if (response_commands.TryAdd(c.guid, c))
            {
                // SendCommand may have timed out and dropped its entry since the message was received
                if (this.commands_awaiting_response.TryGetValue(c.guid, out AsyncAutoResetEvent waiter))
                    waiter.Set();
                else
                    response_commands.TryRemove(c.guid, out c);
            }
            return Task.Delay(0);
        }

        protected virtual void OnIsBusyChanged(EventArgs e)
        {
            IsBusyChanged?.Invoke(this, e);
        }
    }
}
