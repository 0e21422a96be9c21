/*
 * Five result codes numbered 0 to 4, with SC_R_OK at zero as default.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_SC_RESULT
    {
        SC_R_OK,
        SC_R_CANCEL,
        SC_R_CURE,
        SC_R_INVALIDARG,
        SC_R_FAIL
    }
}
