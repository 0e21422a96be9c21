using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace RensaRix.Shared
{
    /// <summary>
    /// The Communicators' named memory maps on Linux: a map on a file in CrossProcessMutex.SharedFolder, which every
    /// process sees. Like a named map on Windows it lives while a process has it open: each process holds a shared
    /// flock on the file for as long as it runs, and the first to open it when no process holds it finds it zeroed.
    /// </summary>
    public static class CrossProcessMap
    {
        private static readonly List<FileStream> p_Holders = new List<FileStream>();

        public static MemoryMappedFile CreateOrOpen(string map_name, int size)
        {
            string path = CrossProcessMutex.SharedPath(map_name);
            FileStream holder = CrossProcessMutex.OpenShared(map_name);
            int fd = holder.SafeFileHandle.DangerousGetHandle().ToInt32();
            if (CrossProcessMutex.flock(fd, CrossProcessMutex.LOCK_EX | CrossProcessMutex.LOCK_NB) == 0)
            {
                holder.SetLength(0);
            }
            CrossProcessMutex.flock(fd, CrossProcessMutex.LOCK_SH);
            lock (p_Holders)
            {
                p_Holders.Add(holder);
            }
            return MemoryMappedFile.CreateFromFile(path, FileMode.OpenOrCreate, null, size, MemoryMappedFileAccess.ReadWrite);
        }
    }
}
