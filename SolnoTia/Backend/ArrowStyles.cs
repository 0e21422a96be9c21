/*
 * Names the directions an arrow can take; Left, at zero, is the default.
 */
namespace SolnoTia.Backend
{
	public enum ArrowStyles
	{
		Left,
		Right,
		Top
	}
}
