/*
 * Identifies which pen family produced an OID scan.
 */
namespace Toys
{
	public enum OIDTypes
	{
		RalvonexPen,
		GolemArcana
    }
}
