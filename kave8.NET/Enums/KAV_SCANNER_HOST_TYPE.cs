/*
 * Flag bits for where a scanner is hosted and which engines and database options it uses, combined
 * with bitwise OR.
 */
namespace kavsdk8l3.Enums
{
    [System.Flags]
    public enum KAV_SCANNER_HOST_TYPE : uint
    {
        /// <summary>
        /// Being zero, this means no host bit is set; Enum.HasFlag with it always returns true, so
        /// test it by comparing the host bits to zero.
        /// </summary>
        KAV_SHT_INPROC = 0u,
        KAV_SHT_OUTPROC = 1u,
        KAV_SHT_SERVICE = 2u,
        KAV_SHT_ENGINE_KLAV = 4u,
        KAV_SHT_ENGINE_WEBAV = 8u,
        KAV_SHT_ENGINE_KLAVEMU = 0x20u,
        KAV_SHT_ENGINE_WMUF = 0x80u,
        KAV_SHT_ENGINE_KSN = 0x200u,
        KAV_SHT_ENGINE_STATISTIC = 0x400u,
        KAV_SHT_ENGINE_APUF = 0x2000u,
        KAV_SHT_ENGINE_STATISTIC_MAIL = 0x4000u,
        /// <summary>
        /// These bits interleave with the engine bits, e.g. 0x40 lies between 0x20 and 0x80.
        /// </summary>
        KAV_SHT_NO_IDLE_SWAP = 0x40u,
        KAV_SHT_AVBASES_SWAP = 0x100u,
        KAV_SHT_AVBASES_REPLACEABLE_ON = 0x800u,
        KAV_SHT_AVBASES_REPLACEABLE_OFF = 0x1000u
    }
}
