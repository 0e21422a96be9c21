/*
 * Codes for the kind of a detection, grouped by number: kinds from 1 to 7, more from 20 to 90, and
 * URL and host verdicts from 512 to 521.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_DETECT_TYPE : uint
    {
        KDT_UNKNOWN = 0u,
        KDT_VIRWARE = 1u,
        KDT_TROJWARE = 2u,
        KDT_MALWARE = 3u,
        KDT_ADWARE = 4u,
        KDT_PORNWARE = 5u,
        KDT_RISKWARE = 6u,
        KDT_UNKNOWN_M = 7u,
        KDT_XFILES = 20u,
        KDT_SOFTWARE = 21u,
        KDT_HIDDEN = 22u,
        KDT_UNDETECT = 30u,
        KDT_ATTACK = 50u,
        /// <summary>
        /// KDT_REGISTRY and KDT_SUSPICACTION follow KDT_ATTACK implicitly as 51 and 52.
        /// </summary>
        KDT_REGISTRY,
        KDT_SUSPICACTION,
        KDT_VULNERABILITY = 60u,
        KDT_PHISHING = 70u,
        KDT_ATTACHMENT = 80u,
        KDT_URGENT = 90u,
        KDT_SAFE_URL = 512u,
        KDT_MALICIOUS_URL = 513u,
        KDT_MALICIOUS_DELAYED_URL = 514u,
        KDT_PHISHING_URL = 515u,
        KDT_PHISHING_DELAYED_URL = 516u,
        KDT_ADWARE_URL = 517u,
        KDT_RISKWARE_URL = 518u,
        KDT_MALICIOUS_HOST = 519u,
        KDT_ADWARE_HOST = 520u,
        KDT_RISKWARE_HOST = 521u
    }
}
