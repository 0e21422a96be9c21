using System.Drawing;
using System.Globalization;
using System.Resources;

namespace RensaRix.Properties
{
    /// <summary>
    /// The launcher's resources from Resources.resx, looked up by name like a designer-made Resources class.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("RensaRix.Properties.Resources", typeof(Resources).Assembly);

                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap Close { get { return (Bitmap)ResourceManager.GetObject("Close", Culture); } }

        internal static Bitmap Help { get { return (Bitmap)ResourceManager.GetObject("Help", Culture); } }

        internal static Icon Icon_Main { get { return (Icon)ResourceManager.GetObject("Icon_Main", Culture); } }

        internal static Bitmap Logo { get { return (Bitmap)ResourceManager.GetObject("Logo", Culture); } }

        internal static Bitmap Maximize { get { return (Bitmap)ResourceManager.GetObject("Maximize", Culture); } }

        internal static Bitmap Menu { get { return (Bitmap)ResourceManager.GetObject("Menu", Culture); } }

        internal static Bitmap Minimize { get { return (Bitmap)ResourceManager.GetObject("Minimize", Culture); } }

        internal static Bitmap Title { get { return (Bitmap)ResourceManager.GetObject("Title", Culture); } }
    }
}
