/*
 * Lists the uint codes a callback can return, running from 0 to 16 with 6 and 7 unused.
 */
namespace kavsdk8l3.Enums
{
    public enum CALLBACK_RESULT : uint
    {
        CLBK_OK = 0u,
        CLBK_CANCEL_OBJECT = 1u,
        CLBK_CANCEL_ALL = 2u,
        CLBK_CLEAN_OBJECT = 3u,
        CLBK_DELETE_OBJECT = 4u,
        CLBK_CLEAN_DELETE_OBJECT = 5u,
        /// <summary>
        /// Values 0 to 5 match DetectionEventResponse, but its other members use different numbers,
        /// such as 100 for deny against 9 here.
        /// </summary>
        CLBK_MORE_BYTES = 8u,
        CLBK_DENY = 9u,
        CLBK_TERMINATE = 10u,
        CLBK_ROLLBACK = 11u,
        CLBK_REBOOT = 12u,
        CLBK_USE_PROXY = 13u,
        CLBK_GET_OBJECT_HASH = 14u,
        CLBK_USE_INVALID_CERT = 15u,
        CLBK_GETPID = 16u
    }
}
