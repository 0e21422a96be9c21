// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Net), which NuGet does not
// serve: only what the UI uses.
namespace Microsoft.WindowsAPICodePack.Net
{
    /// <summary>
    /// Which networks NetworkListManager.GetNetworks returns.
    /// </summary>
    public enum NetworkConnectivityLevels
    {
        Connected
    }
}
