/*
 * Carries the Graphics surface, a Point offset and a buffered flag as read-only values fixed once
 * at construction.
 */
using System;

using System.Drawing;

namespace SolnoTia.Frontend
{
    public class VirtualDrawEventArgs : EventArgs
    {
        #region Private Variables

        private bool p_Buffered;
        private Graphics p_Graphics;
        private Point p_Offset;

        #endregion

        #region Properties

        public bool Buffered { get { return p_Buffered; } }
        public Graphics Graphics { get { return p_Graphics; } }
        public Point Offset { get { return p_Offset; } }

        #endregion

        /// <summary>
        /// Only stores the three arguments; the catch swallows any exception and leaves the fields
        /// at their defaults.
        /// </summary>
        public VirtualDrawEventArgs(Graphics graphics, Point offset, bool buffered)
        {
            try
            {
                p_Buffered = buffered;
                p_Graphics = graphics;
                p_Offset = offset;
            }
            catch { }
        }
    }
}
