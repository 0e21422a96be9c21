/*
 * Wraps one file name in a value type; a default instance has file_name null.
 */
namespace RensaRix.Shared.AV
{
    public struct FilePasswordRequest
    {
        public string file_name;
    }
}
