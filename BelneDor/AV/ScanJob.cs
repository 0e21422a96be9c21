using System;
using System.Collections.Generic;
using kavsdk8l3.Enums;
using RensaRix.Shared.AV;

namespace BelneDor.AV
{
    /// <summary>
    /// What one scan (or the file monitor) learns through the engine's callback. A scan passes Context as the
    /// userContext of its engine calls, and the callback finds the job by it; the monitor has a job of its own.
    /// Each job's events come from the one thread that runs its engine call.
    /// </summary>
    public class ScanJob
    {
        public IntPtr Context;

        /// <summary>
        /// The result of each object that ends, as ScanFolder answers them; null when they are only counted.
        /// </summary>
        public List<KeyValuePair<string, AVM_Status_Code>> Results;

        /// <summary>
        /// The objects the engine could not check (GetFailedScanInfo).
        /// </summary>
        public LinkedList<FailedScan> Failures = new LinkedList<FailedScan>();

        /// <summary>
        /// A scan that runs after its command was answered (system, critical areas): the UI is told (Inform) of a
        /// threat it leaves in place.
        /// </summary>
        public bool Background;

        /// <summary>
        /// The file monitor: each threat it finds is told to the UI (RealTimeProtection).
        /// </summary>
        public bool Monitor;

        public int Scanned;
        public int Threats;
        public volatile bool Cancelled;

        /// <summary>
        /// The engine's id of the job's current call, which kaveCancelScan takes.
        /// </summary>
        public uint ObjectId;

        /// <summary>
        /// Whether the engine can cure the object it asks about (EVENT_VERDICT_CURABILITY before EVENT_REQUEST).
        /// </summary>
        public bool Curable;

        /// <summary>
        /// Threats found in objects whose result has not come yet, by object name.
        /// </summary>
        public Dictionary<string, ThreatInfo> Detected = new Dictionary<string, ThreatInfo>();

        /// <summary>
        /// The UI's status for an object's result.
        /// </summary>
        public static AVM_Status_Code Status(KAV_RESULT result)
        {
            switch (result)
            {
                case KAV_RESULT.KAV_S_R_CLEAN:
                    return AVM_Status_Code.Good_File;
                case KAV_RESULT.KAV_S_R_INFECTED:
                    return AVM_Status_Code.Bad_File;
                case KAV_RESULT.KAV_S_R_DISINFECTED:
                    return AVM_Status_Code.File_Disinfected;
                case KAV_RESULT.KAV_S_R_SUSPICIOUS:
                    return AVM_Status_Code.Suspicious_File;
                case KAV_RESULT.KAV_S_R_CORRUPTED:
                    return AVM_Status_Code.Corrupted_File;
                case KAV_RESULT.KAV_S_R_ACCESSDENIED:
                    return AVM_Status_Code.Access_Denied_File;
                case KAV_RESULT.KAV_S_R_CANCELED:
                    return AVM_Status_Code.Operation_Cancelled;
                case KAV_RESULT.KAV_S_R_SKIPPED:
                    return AVM_Status_Code.Skipped_File;
                case KAV_RESULT.KAV_S_R_PASSWORD_PROTECTED:
                    return AVM_Status_Code.Password_Protected_File;
                default:
                    return AVM_Status_Code.Nonscanned_File;
            }
        }

        /// <summary>
        /// Why an object could not be checked, from the Win32 error of EVENT_ERROR.
        /// </summary>
        public static ScanFailCode FailCode(uint win32Error)
        {
            switch (win32Error)
            {
                case 2:
                case 3:
                    return ScanFailCode.MISSING_FILE;
                case 5:
                    return ScanFailCode.FILE_UNSCANNABLE;
                case 1460:
                    return ScanFailCode.TIMED_OUT;
                default:
                    return ScanFailCode.UNKNOWN_FAILURE_TYPE1;
            }
        }
    }
}
