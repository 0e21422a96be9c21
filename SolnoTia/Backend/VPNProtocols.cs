/*
 * Names protocol choices, with AutoSelect at zero as the default beside two fixed protocols.
 */
namespace SolnoTia.Backend
{
	public enum VPNProtocols
	{
		AutoSelect,
		IKEv2,
		L2TP
	}
}
