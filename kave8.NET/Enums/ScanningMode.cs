/*
 * Flag bits selecting what a scan covers and how, combined with bitwise OR; for example
 * KAV_O_M_PACKED | KAV_O_M_ARCHIVED gives 3, and no member uses 0x4 or 0x10.
 */
namespace kavsdk8l3.Enums
{
    [System.Flags]
    public enum ScanningMode : uint
    {
        KAV_O_M_PACKED = 1u,
        KAV_O_M_ARCHIVED = 2u,
        KAV_O_M_BACKUP = 8u,
        KAV_O_M_MAILBASES = 0x20u,
        KAV_O_M_MAILPLAIN = 0x40u,
        KAV_O_M_NTFS_ADS = 0x80u,
        KAV_O_M_ICHECKER = 0x100u,
        KAV_O_M_ISWIFT = 0x200u,
        KAV_O_M_SYSMEM_IMAGES_ONLY = 0x400u,
        KAV_O_M_SYSMEM_OWNPROCESS_ONLY = 0x800u,
        KAV_O_M_SKIPSIGNED = 0x1000u,
        /// <summary>
        /// The four heuristic levels are separate bits, not a graded number, so nothing in the type
        /// stops more than one being set at once.
        /// </summary>
        KAV_O_M_HEURISTIC_LEVEL_SHALLOW = 0x2000u,
        KAV_O_M_HEURISTIC_LEVEL_MEDIUM = 0x4000u,
        KAV_O_M_HEURISTIC_LEVEL_DETAIL = 0x8000u,
        KAV_O_M_ADVDIS = 0x10000u,
        KAV_O_M_BLOCK_RISKWARE = 0x20000u,
        KAV_O_M_URL = 0x40000u,
        KAV_O_M_HEURISTIC_LEVEL_MAXIMUM = 0x80000u,
        KAV_O_M_COMPOSITE_SCAN_KSN = 0x100000u,
        KAV_O_M_PHISHING = 0x400000u,
        KAV_O_M_MSOFFICE_MACRO = 0x800000u,
        KAV_O_M_BLOCK_ADWARE_URL = 0x1000000u,
        KAV_O_M_BLOCK_RISKWARE_URL = 0x2000000u,
        KAV_O_M_RECOGNIZE_FILE_FORMAT = 0x4000000u,
        KAV_O_M_RECOGNIZE_NESTED_FILES_FORMAT = 0x8000000u,
        /// <summary>
        /// Declared out of order; 0x200000 fills the gap between 0x100000 and 0x400000.
        /// </summary>
        KAV_O_M_EXTERNAL_SCAN = 0x200000u,
        KAV_O_M_SANDBOX_CHECKING = 0x10000000u
    }
}
