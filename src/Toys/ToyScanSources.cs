/*
 * Names the reader a toy scan came from.
 */
namespace Toys
{
	public enum ToyScanSources
	{
		RalvonexNFCv1,
		RalvonexNFCv2,
		RalvonexPen,
        GolemArcana
    }
}
