/*
 * Names the icons that can be chosen; AppLogo, at zero, is the default value.
 */
namespace SolnoTia.Backend
{
    public enum IconTypes
    {
        AppLogo,
        Expired,
        ExcludedIPs,
        Error,
        Exclamation,
        Information,
        Question,
        Antivirus,
    }
}
