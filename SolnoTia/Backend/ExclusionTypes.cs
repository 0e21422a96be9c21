/*
 * Tells whether an exclusion targets a single file or a folder; File is default.
 */
namespace SolnoTia.Backend
{
	public enum ExclusionTypes
	{
		File,
		Folder
	}
}
