using kavsdk8l3.Enums;

namespace RensaRix.Shared.AV
{
    /// <summary>
    /// default(ThreatInfo) has null strings, KDT_UNKNOWN and KDD_UNKNOWN, all zero.
    /// </summary>
    public struct ThreatInfo
    {
        public string name; //the threat's name
        public string path; //the threat's path
        public KAV_DETECT_TYPE type; //the type of threat
        public KAV_DETECT_DANGER danger; //the threat's level of danger
        public string termination_type; //the termination type
    }
}
