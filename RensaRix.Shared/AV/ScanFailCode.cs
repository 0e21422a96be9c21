/*
 * Reasons a scan can fail, with NO_FAILURE at zero so a default value means no failure.
 */
namespace RensaRix.Shared.AV
{
    public enum ScanFailCode
    {
        NO_FAILURE,
        TIMED_OUT,
        MAX_ARCHIVE_DEPTH_EXCEEDED,
        FILE_ENCRYPTED,
        CLOUD_FILE_SKIPPED,
        PASSWORD_PROTECTED,
        FILE_CORRUPTED,
        MISSING_FILE,
        FILE_UNSCANNABLE,
        /// <summary>
        /// The four unknown types take values 9 through 12, after FILE_UNSCANNABLE at 8.
        /// </summary>
        UNKNOWN_FAILURE_TYPE1,
        UNKNOWN_FAILURE_TYPE2,
        UNKNOWN_FAILURE_TYPE3,
        UNKNOWN_FAILURE_TYPE4
    }
}
