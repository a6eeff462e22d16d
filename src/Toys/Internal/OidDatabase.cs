/*
 * Maps scanned pen OIDs to ToyType values through two tables, one for Ralvonex pen codes and one
 * for Golem Arcana codes, both filled once by the static constructor. ScanEventManager resolves
 * Ralvonex BLE scans with GetToyType and Golem Arcana scans with GetGAToyType; an UNDEFINED result
 * sends the OID to the generic OID queue instead of the toy queue. Each lookup searches only its
 * own table.
 */
using System.Collections.Generic;


namespace Toys.Internal
{
	internal static class OidDatabase
	{
		private static Dictionary<uint, ToyType> badaOIDs = new Dictionary<uint, ToyType>();
		private static Dictionary<uint, ToyType> gaOIDs = new Dictionary<uint, ToyType>();

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so overlapping OID ranges would make the type
		/// initializer fail and every lookup throw.
		/// </summary>
		static OidDatabase()
		{
			InitializeBada();
            InitializeGA();
        }

		private static void InitializeBada()
		{
			// Letters
			for (uint i = 0; i < 26; i++)
				badaOIDs.Add(201 + i, (ToyType)((uint)ToyType.LETTER_A + i));

			// Gender and Numbers
			for (uint i = 0; i < 9; i++)
				badaOIDs.Add(301+i, (ToyType)((uint)ToyType.GENDER_MALE + i));

			badaOIDs.Add(310, ToyType.NUMBER_0);

			for (uint i = 0; i < 10; i++)
				badaOIDs.Add(311 + i, (ToyType)((uint)ToyType.NUMBER_1 + i));

			// Shapes
			badaOIDs.Add(8823, ToyType.SHAPE_RECTANGLE);

			for (uint i = 0; i < 20; i++)
				badaOIDs.Add(326 + i, (ToyType)((uint)ToyType.SHAPE_CIRCLE + i));

			// Actions
			for (uint i = 0; i < 4; i++)
				badaOIDs.Add(101 + i, (ToyType)((uint)ToyType.ACTION_GREEN + i));

			// Jokers
			for (uint i = 0; i < 5; i++)
				badaOIDs.Add(125 + i, (ToyType)((uint)ToyType.JOKER + i));

			// Baknamoolian emojis
			for (uint i = 0; i < 13; i++)
				badaOIDs.Add(601 + i, (ToyType)((uint)ToyType.EMOJI_HEART + i));

			badaOIDs.Add(346, ToyType.ABBY);
			badaOIDs.Add(347, ToyType.BADA);
			badaOIDs.Add(348, ToyType.CURLY);
			badaOIDs.Add(349, ToyType.JESS);
			badaOIDs.Add(350, ToyType.MIMI);
			badaOIDs.Add(351, ToyType.PUNK);

			// Alternate character codes
			badaOIDs.Add(10712, ToyType.PUNK);

			// Alternate emoji values.
			for (uint i = 0; i < 16; i++)							// 16, *not* 20, per IS258879
				badaOIDs.Add(641 + i, (ToyType)((uint)ToyType.EMOJI_SPARKLES + i));

			// Alternate Actions
			for (uint i = 0; i < 48; i++)
				badaOIDs.Add(741 + i, (ToyType)((uint)ToyType.BEHAVIOR_DANCE + i));

			// More Alternate Actions
			for (uint i = 0; i < 47; i++)
				badaOIDs.Add(790 + i, (ToyType)((uint)ToyType.BEHAVIOR_LIVELY + i));

			// Additional Letters Supports
			for (uint i = 0; i < 40; i++)
				badaOIDs.Add(837 + i, (ToyType)((uint)ToyType.SHAPE_CHECK + i));
		}

        private static void InitializeGA()
        {
            gaOIDs.Add(0x010101, ToyType.ACTION_RED);
            gaOIDs.Add(0x010201, ToyType.ACTION_GREEN);

            gaOIDs.Add(0x5df102, ToyType.BADA);
            gaOIDs.Add(0x5e0e02, ToyType.CURLY);
            gaOIDs.Add(0x5e0202, ToyType.JESS);
        }

		/// <summary>
		/// A miss returns UNDEFINED rather than throwing.
		/// </summary>
		public static ToyType GetToyType(uint oid)
		{
			ToyType toy;
			if (badaOIDs.TryGetValue(oid, out toy))
				return toy;

			return ToyType.UNDEFINED;
		}

        public static ToyType GetGAToyType(uint oid)
        {
            ToyType toy;
            if (gaOIDs.TryGetValue(oid, out toy))
                return toy;

            return ToyType.UNDEFINED;
        }
    }
}
