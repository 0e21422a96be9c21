namespace kavsdk8l3.Structures
{
    /// <summary>
    /// const   int KAV_MAX_KEYFILE_NAME = 256;
    /// </summary>
    public struct KAV_CONSTANTS // non standard
    {
        /// <summary>
        /// public const int KAV_MAX_KEYFILE_NAME = 256;
        /// </summary>
        public const int KAV_MAX_KEYFILE_NAME = 256;

        /// <summary>
        /// public const uint KAV_PROXY_TYPE_HTTP = 1;
        /// </summary>
        public const uint KAV_PROXY_TYPE_HTTP = 1;
    }
}
