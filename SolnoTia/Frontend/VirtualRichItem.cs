using System;
using System.Drawing;

namespace SolnoTia.Frontend
{
    /// <summary>
    /// One run of text in a VirtualRichLabel, with its own colour. A null font means the label's
    /// font.
    /// </summary>
    public class VirtualRichItem
    {
        #region Fields

        private Color p_Color;
        private Font p_Font;
        private string p_Text;

        #endregion Fields

        #region Constructors

        public VirtualRichItem(Color color, Font font, string text)
        {
            try
            {
                p_Color = color;
                p_Font = font;
                p_Text = text;
            }
            catch
            {
            }
        }

        #endregion Constructors

        #region Properties

        public Color Color
        {
            get
            {
                return p_Color;
            }
        }

        public Font Font
        {
            get
            {
                return p_Font;
            }
        }

        public string Text
        {
            get
            {
                return p_Text;
            }
        }

        #endregion Properties
    }
}
