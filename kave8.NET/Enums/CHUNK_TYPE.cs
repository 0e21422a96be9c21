/*
 * Chunk positions numbered 1 to 4; a default zero value names no member.
 */
namespace kavsdk8l3.Enums
{
    public enum CHUNK_TYPE
    {
        CHUNK_FIRST = 1,
        CHUNK_MIDDLE,
        CHUNK_LAST,
        CHUNK_ATOMIC
    }
}
