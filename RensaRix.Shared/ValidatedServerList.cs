using System;
using System.Collections.Generic;
using System.Linq;

using RensaRix.Shared;

namespace RensaRix.Shared
{
    /// <summary>
    /// Wraps a server list with a cached flag saying whether it holds at least one server.
    /// </summary>
    public class ValidatedServerList
    {

        /// <summary>
        /// Private server list
        /// </summary>
        private List<VsVpnServerQL> servers = null;

        /// <summary>
        /// Whether it is valid object or not :
        /// it must contain at least 1 element to be considered valid
        /// </summary>
        private bool valid = false;

        /// <summary>
        /// Returns the server list
        /// </summary>
        public List<VsVpnServerQL> Servers
        {
            get
            {
                return this.servers;
            }

            set
            {
                // Assigning through Servers always recomputes validity, so a null or empty list
                // clears Valid.
                this.servers = value;
                // Changes made to the list after assignment, such as Add or Clear, do not update
                // Valid; reassign the list to refresh it.
                this.RecheckValidity();
            }
        }

        /// <summary>
        /// Return the validity information
        /// </summary>
        public bool Valid
        {
            get
            {
                return this.valid;
            }

            set
            {
                // Valid can also be set directly and then disagrees with Servers until the next
                // assignment.
                this.valid = value;
            }
        }

        /// <summary>
        /// Checks the validity of the struct and updates the internal value
        /// </summary>
        private void RecheckValidity()
        {
            // Null and empty both count as invalid.
            this.valid =
                (servers != null) &&
                (Enumerable.Count(servers) > 0);
        }
    }
}
