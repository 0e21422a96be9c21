using System.Windows.Forms;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Rich text box the UI places over its windowless controls (location search, feedback comments).
    /// </summary>
    public class CustomRichTextBox : RichTextBox
    {
    }
}
