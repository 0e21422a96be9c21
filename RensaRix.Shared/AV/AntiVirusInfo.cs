using System;
using kavsdk8l3.Structures;

namespace RensaRix.Shared.AV
{
    /// <summary>
    /// Data of a GetAVInfo reply: the engine's databases, licence and cloud (KSN) state as the
    /// engine reports them.
    /// </summary>
    public struct AntiVirusInfo
    {
        public KAV_DATABASES_INFO databases_info;
        public KAV_LICENSE_INFO license_info;
        public bool ksn_enabled;
        public KAV_KSN_SETTINGS ksn_settings_info;
        public KAV_KSN_INFO ksn_info;

        /// <summary>
        /// When the databases were last updated, from the engine's date and time fields.
        /// </summary>
        public DateTime DatabasesLastUpdateDate()
        {
            return new DateTime((int)databases_info.lastUpdateYear, (int)databases_info.lastUpdateMonth, (int)databases_info.lastUpdateDay,
                (int)databases_info.lastUpdateHour, (int)databases_info.lastUpdateMinute, (int)databases_info.lastUpdateSecond);
        }

        /// <summary>
        /// The day the engine's licence expires.
        /// </summary>
        public DateTime LicenseExpirationDate()
        {
            return new DateTime((int)license_info.expDateYear, (int)license_info.expDateMonth, (int)license_info.expDateDay);
        }
    }
}
