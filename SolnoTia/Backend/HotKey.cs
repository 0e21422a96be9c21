/*
 * Declares the handler signature for events that carry HotKeyEventArgs alongside the usual sender.
 */
using SolnoTia.Backend;

namespace SolnoTia.Backend
{
	public delegate void HotKeyEventHandler(object sender, HotKeyEventArgs e);
}
