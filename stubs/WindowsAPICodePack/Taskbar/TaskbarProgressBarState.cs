// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Taskbar), which NuGet does
// not serve: only what the UI uses.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        Normal,
        Paused
    }
}
