/*
 * Names when a connection is made; AlwaysOn is zero and so the default.
 */
namespace SolnoTia.Backend
{
	public enum ConnectionModes
	{
		AlwaysOn,
		OnBoot,
		Manual
	}
}
