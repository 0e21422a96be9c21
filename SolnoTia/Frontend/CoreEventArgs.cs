/*
 * Declares four handler signatures for virtual control, drawing and item events, each taking a
 * sender and its own event-args type.
 */
namespace SolnoTia.Frontend
{
    /// <summary>
    /// Returns bool; with several subscribers, invoking the delegate yields only the last handler's
    /// result.
    /// </summary>
    public delegate bool VirtualBoolEventHandler(object sender, System.EventArgs e);

    public delegate void VirtualControlEventHandler(object sender, VirtualControlEventArgs e);

    public delegate void VirtualDrawEventHandler(object sender, VirtualDrawEventArgs e);

    public delegate void VirtualItemEventHandler(object sender, VirtualItemEventArgs e);
}
