/*
 * Pairs a 64-bit numeric id with the SDK's KAV_QB_OBJECT_INFO record in one value.
 */
using kavsdk8l3.Structures;

namespace RensaRix.Shared.AV
{
    public struct QBObjectInfo
    {
        public ulong id;
        public KAV_QB_OBJECT_INFO qb_object_info;
    }
}
