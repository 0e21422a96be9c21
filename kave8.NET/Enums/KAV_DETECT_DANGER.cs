/*
 * Danger levels held as single bits, with KDD_UNKNOWN at zero.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_DETECT_DANGER : uint
    {
        KDD_UNKNOWN = 0u,
        KDD_HIGH = 1u,
        KDD_MEDIUM = 2u,
        KDD_LOW = 4u,
        KDD_INFORMATIONAL = 8u,
        KDD_CRIT = 0x10u,
        /// <summary>
        /// 0xF is 1+2+4+8, covering the four lower levels but not KDD_CRIT at 0x10.
        /// </summary>
        KDD_ALL_MASK = 0xFu
    }
}
