/*
 * Event codes starting at 0x800 and rising by one, so EVENT_PDM_LAST is 0x81A; the whole range
 * lies above every value in Event, whose highest is 1024.
 */
namespace kavsdk8l3.Enums
{
    public enum PDM_EVENTS : uint
    {
        EVENT_PDM_UNKNOWN = 0x800u,
        EVENT_PDM_NETWORK_WORM,
        EVENT_PDM_REGISTER_FOR_AUTOSTART,
        EVENT_PDM_P2P_WORM,
        EVENT_PDM_NETWORK_COPY,
        EVENT_PDM_REDIRECT,
        EVENT_PDM_HIDDEN_OBJ,
        EVENT_PDM_INVADER,
        EVENT_PDM_INVADER_LOADER,
        EVENT_PDM_SYSTEM_CHANGE,
        EVENT_PDM_HIDDEN_INSTALL,
        EVENT_PDM_BUFFER_OVERRUN,
        EVENT_PDM_DEP,
        EVENT_PDM_HOSTS,
        EVENT_PDM_DOWNLOADER,
        EVENT_PDM_TROJAN,
        EVENT_PDM_DRIVER_INSTALLATION,
        EVENT_PDM_PSTORE,
        EVENT_PDM_HIDDEN_SEND,
        EVENT_PDM_KEYLOGGER,
        EVENT_PDM_IRP_TABLE_CHANGED,
        EVENT_PDM_NEGATIVE_PID,
        EVENT_PDM_DNS_QUERY,
        EVENT_PDM_HEURISTIC,
        EVENT_PDM_SURE,
        EVENT_PDM_BLOCKING,
        /// <summary>
        /// Equals 0x800 plus the 26 members before it, marking the end of the range.
        /// </summary>
        EVENT_PDM_LAST
    }
}
