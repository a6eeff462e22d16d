namespace ObteNex
{
    /// <summary>
    /// The printed pen codes (OIDs) of the menu: the app icon and the twelve games. The values sit in
    /// a block of their own, 1000 to 1012, clear of every toy code in Toys' OidDatabase, so a menu
    /// scan always reaches OID receivers.
    /// </summary>
    public enum OidType : uint
    {
        AppIcon = 1000,
        Game01 = 1001,
        Game02 = 1002,
        Game03 = 1003,
        Game04 = 1004,
        Game05 = 1005,
        Game06 = 1006,
        Game07 = 1007,
        Game08 = 1008,
        Game09 = 1009,
        Game10 = 1010,
        Game11 = 1011,
        Game12 = 1012
    }
}
