/*
 * Carries the VirtualItem array that a VirtualItemCollection reports in ItemAdded and ItemRemoved;
 * the array is stored as passed.
 */
using System;

using SolnoTia.Backend;
using SolnoTia.Frontend;

namespace SolnoTia.Frontend
{
    public class VirtualItemEventArgs : EventArgs
    {
        private VirtualItem[] p_Items;
        public VirtualItem[] Items {
            get { return p_Items; }
        }

        public VirtualItemEventArgs(VirtualItem[] items) {
            try {
                this.p_Items = items;
            }
            catch {
            }
        }
    }
}
