/*
 * Carries the controls affected by one change to VirtualControlCollection: a single control for
 * Add, Insert and Remove, or every removed control for Clear.
 */
namespace SolnoTia.Frontend
{
    // Import namespaces
    using System;

    // Define definition
    public class VirtualControlEventArgs : EventArgs
    {
        // Define controls member
        private VirtualControl[] p_Controls;

        // Define properties
        public VirtualControl[] Controls
        {
            get { return p_Controls; }
        }

        // Define constructor
        public VirtualControlEventArgs(VirtualControl[] controls)
        {
            try
            {
                p_Controls = controls;
            }
            catch
            {
            }
        }
    }
}
