/*
 * Public entry points that pass debug toy registration on to ToyDatabase; each returns false when
 * the code's low 30 bits are already registered.
 */
using UnityEngine;

namespace Toys
{
	[Preserve]
	public static class DebugAPI
	{
		[Preserve]
		public static bool RegisterDebugToy (ToyType toyType, string toyCode)
		{
			return ToyDatabase.RegisterDebugToy (toyType, toyCode);
		}

		[Preserve]
		public static bool RegisterDebugToy (ToyType toyType, uint toyCode)
		{
			return ToyDatabase.RegisterDebugToy (toyType, toyCode);
		}
	}
}
