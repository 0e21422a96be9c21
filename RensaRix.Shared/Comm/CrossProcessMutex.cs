using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace RensaRix.Shared
{
    /// <summary>
    /// The lock both Communicators take around their memory maps. On Windows it is the named Mutex
    /// itself. On Linux, where Mono keeps named mutexes and maps inside one process, it is an flock
    /// on a file in SharedFolder (released when its process dies, as a mutex is abandoned), taken
    /// under a monitor so the threads of one process wait for each other too. Like a Mutex it is
    /// owned by one thread, may be taken again by that thread, and may not be released by another.
    /// </summary>
    public sealed class CrossProcessMutex
    {
        internal const int LOCK_SH = 1;
        internal const int LOCK_EX = 2;
        internal const int LOCK_NB = 4;
        internal const int LOCK_UN = 8;

        [DllImport("libc", SetLastError = true)]
        internal static extern int flock(int fd, int operation);

        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, uint mode);

        /// <summary>
        /// The folder every process sees, holding the lock files and the files the maps lie on.
        /// </summary>
        public static readonly string SharedFolder = "/dev/shm";

        private readonly Mutex p_Mutex;
        private readonly FileStream p_LockFile;
        private readonly object p_ThreadLock = new object();
        private int p_Count;

        public CrossProcessMutex(Mutex mutex)
        {
            p_Mutex = mutex;
        }

        /// <summary>
        /// The Linux lock named like the Windows mutex.
        /// </summary>
        public CrossProcessMutex(string name)
        {
            p_LockFile = OpenShared(name);
        }

        public static implicit operator CrossProcessMutex(Mutex mutex)
        {
            return new CrossProcessMutex(mutex);
        }

        /// <summary>
        /// The file in SharedFolder for a kernel object name such as "Global\UI-ServiceOutbox".
        /// </summary>
        public static string SharedPath(string name)
        {
            return Path.Combine(SharedFolder, name.Replace('\\', '.'));
        }

        /// <summary>
        /// Opens the file of a name in SharedFolder, made readable and writable by every user as the Windows code
        /// grants the world full control of its mutexes and maps (the service and the UI may run as different users).
        /// </summary>
        internal static FileStream OpenShared(string name)
        {
            FileStream file = new FileStream(SharedPath(name), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            chmod(file.Name, 438); // 0666
            return file;
        }

        public bool WaitOne()
        {
            return WaitOne(Timeout.Infinite);
        }

        public bool WaitOne(int millisecondsTimeout)
        {
            if (p_Mutex != null)
            {
                return p_Mutex.WaitOne(millisecondsTimeout);
            }
            Stopwatch waited = Stopwatch.StartNew();
            if (!Monitor.TryEnter(p_ThreadLock, millisecondsTimeout))
            {
                return false;
            }
            if (p_Count == 0)
            {
                // flock cannot time out, so the other process's lock is polled.
                while (flock(p_LockFile.SafeFileHandle.DangerousGetHandle().ToInt32(), LOCK_EX | LOCK_NB) != 0)
                {
                    if (millisecondsTimeout != Timeout.Infinite && waited.ElapsedMilliseconds >= millisecondsTimeout)
                    {
                        Monitor.Exit(p_ThreadLock);
                        return false;
                    }
                    Thread.Sleep(1);
                }
            }
            p_Count++;
            return true;
        }

        public void ReleaseMutex()
        {
            if (p_Mutex != null)
            {
                p_Mutex.ReleaseMutex();
                return;
            }
            if (!Monitor.IsEntered(p_ThreadLock))
            {
                throw new ApplicationException("Object synchronization method was called from an unsynchronized block of code.");
            }
            if (--p_Count == 0)
            {
                flock(p_LockFile.SafeFileHandle.DangerousGetHandle().ToInt32(), LOCK_UN);
            }
            Monitor.Exit(p_ThreadLock);
        }
    }
}
