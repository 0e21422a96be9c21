using System.Threading.Tasks;

namespace RensaRix.Shared
{
    /// <summary>
    /// Raised by a Communicator for each command (not a reply) it receives.
    /// </summary>
    public delegate Task CommandEventHandler(Command command);
}
