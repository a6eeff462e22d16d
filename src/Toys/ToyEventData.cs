/*
 * Immutable record of a scanned toy's type, code and scan source, created only within this
 * assembly.
 */
namespace Toys
{
	public class ToyEventData
	{
		public readonly ToyType type;
		public readonly ulong code;
		public readonly ToyScanSources source;

		internal ToyEventData (ToyType type, ulong code, ToyScanSources source)
		{
			this.type = type;
			this.code = code;
			this.source = source;
		}
	}
}
