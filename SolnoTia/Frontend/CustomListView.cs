using System.Windows.Forms;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// List view the UI places over its windowless controls (App Guard list, antivirus exclusions).
    /// </summary>
    public class CustomListView : ListView
    {
    }
}
