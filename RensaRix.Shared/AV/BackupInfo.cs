using System.Collections.Generic;

namespace RensaRix.Shared.AV
{
    /// <summary>
    /// Data of a GetBackupInfo reply: the objects held in the engine's backup storage.
    /// </summary>
    public struct BackupInfo
    {
        public LinkedList<QBObjectInfo> object_info_list;
    }
}
