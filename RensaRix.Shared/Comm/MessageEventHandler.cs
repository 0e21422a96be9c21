using System.Threading.Tasks;

namespace RensaRix.Shared
{
    /// <summary>
    /// Raised by a MessageReceiver with the bytes of each message read from the memory map.
    /// </summary>
    public delegate Task MessageEventHandler(byte[] message);
}
