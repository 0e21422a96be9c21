using System.Windows.Forms;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// Text box the UI places over its windowless controls (e-mail, password, IP and port fields).
    /// </summary>
    public class CustomTextBox : TextBox
    {
    }
}
