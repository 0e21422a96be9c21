/*
 * Only HTTP, at 1, is defined, so a default zero value names no proxy type.
 */
namespace kavsdk8l3.Enums
{
    public enum ProxyType : uint
    {
        KAV_PROXY_TYPE_HTTP = 1u
    }
}
