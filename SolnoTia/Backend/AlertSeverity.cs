/*
 * Names alert kinds; Low is zero, so it is the default value.
 */
namespace SolnoTia.Backend
{
    public enum AlertSeverity
    {
        Low,
        High,
        Application,
        Information,
        Warning,
        Antivirus,
    }
}
