/*
 * Declares shared enums: success/fail and yes/no/cancel answers numbered from 1, and a
 * UInt32-backed key-pair period, Week or Day.
 */
using RensaRix.Shared;
using System.Net.NetworkInformation;
using System;

namespace RensaRix.Shared
{
    public enum SuccessFailResponse
    {
        Success = 1,
        Fail = 2
    }

    public enum YesNoCancelResponse
    {
        Yes = 1,
        No = 2,
        Cancel = 3,
    }

    public enum VPNKeyPairPeriod : UInt32
    {
        Week = 0,
        Day = 1,
    }
}
