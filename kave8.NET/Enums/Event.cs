/*
 * Lists the uint event codes, grouped by numeric range: results and requests below 128, object
 * handling from 257, licensing from 300, updates from 500; no two members share a number.
 */
namespace kavsdk8l3.Enums
{
    public enum Event : uint
    {
        EVENT_ERROR = 1u,
        EVENT_INPROGRESS,
        EVENT_PREDETECT,
        EVENT_DETECT,
        EVENT_SUSPECTED = 8u,
        EVENT_DISINFECTED = 10u,
        EVENT_DELETED = 12u,
        EVENT_OK = 14u,
        EVENT_REQUEST = 16u,
        /// <summary>
        /// Implicit numbering continues from 19, so EVENT_ARCHIVE is 20 and
        /// EVENT_VERDICT_CURABILITY is 26; inserting a member here shifts every later implicit
        /// value.
        /// </summary>
        EVENT_ASK_PASSWORD = 19u,
        EVENT_ARCHIVE,
        EVENT_PACKED,
        EVENT_ENCRYPTED,
        EVENT_CORRUPTED,
        EVENT_PASSWORD_PROTECTED,
        EVENT_MAILBASE,
        EVENT_VERDICT_CURABILITY,
        EVENT_RECORD_NAME = 30u,
        /// <summary>
        /// Implicit numbering runs from EVENT_RESULT at 32 up to EVENT_MSOFFICE_MACRO at 49.
        /// </summary>
        EVENT_RESULT = 32u,
        EVENT_BACKUP,
        EVENT_BACKUPSUCCEEDED,
        EVENT_BACKUPFAILED,
        EVENT_DELETE_ARCHIVE,
        EVENT_ALLOW_ADVDIS,
        EVENT_ADVDIS_STARTED,
        EVENT_REBOOTNEEDED,
        EVENT_TCP_CONNINFO,
        EVENT_EMAIL_BLOCKED,
        EVENT_PROXY_QUERY,
        EVENT_PROXY_SETTINGS_SUCCEEDED,
        EVENT_PROXY_SETTINGS_FAILED,
        EVENT_BACKUPDELETED,
        EVENT_OBJECT_HASH,
        EVENT_SSL_BAD_CERTIFICATE,
        EVENT_PID,
        EVENT_MSOFFICE_MACRO,
        EVENT_CLEANFAILED = 64u,
        EVENT_CLEAN_ALREADY_DONE = 65u,
        EVENT_NEWSIZE = 128u,
        /// <summary>
        /// EVENT_FIRSTBYTES becomes 258 and EVENT_CLOUD_FILE_SKIPPED 260, which keeps 261 free for
        /// EVENT_OBJECT_SHOULD_BE_SANDBOXED below.
        /// </summary>
        EVENT_OBJECT_BEGIN = 257u,
        EVENT_FIRSTBYTES,
        EVENT_MAX_DEPTH_EXCEEDED,
        EVENT_CLOUD_FILE_SKIPPED,
        EVENT_KSN_LICENSE_EXPIRED = 300u,
        EVENT_LICENSE_FUNCTIONAL_LEVEL_CHANGED,
        EVENT_LICENSE_MISSING_OR_CORRUPTED,
        EVENT_LICENSE_EXPIRED,
        EVENT_LICENSE_NEEDS_ONLINE_UPDATE,
        /// <summary>
        /// EVENT_UPDATE_CONFIRM_CERTIFICATE comes out at 505, just under the explicit 506 and 507
        /// set later.
        /// </summary>
        EVENT_UPDATE_STARTED = 500u,
        EVENT_UPDATE_DOWNLOAD_PROGRESS,
        EVENT_UPDATE_COMPLETED,
        EVENT_UPDATE_CANCELED,
        EVENT_UPDATE_FAILED,
        EVENT_UPDATE_CONFIRM_CERTIFICATE,
        EVENT_FILE_FORMAT = 600u,
        /// <summary>
        /// Placed after 600 but set explicitly, so being out of order changes no value.
        /// </summary>
        EVENT_RELOAD_DATABASES_STARTED = 512u,
        EVENT_RELOAD_DATABASES_FINISHED = 1024u,
        EVENT_OBJECT_SHOULD_BE_SANDBOXED = 261u,
        EVENT_GET_KSN_INFO_SUCCEEDED = 262u,
        EVENT_GET_KSN_INFO_FAILED = 263u,
        EVENT_EXTERNAL_SCAN = 400u,
        EVENT_UPDATE_OS_REBOOT_NEEDED = 506u,
        EVENT_UPDATE_ENGINE_RESTART_NEEDED = 507u
    }
}
