using System;

namespace CalmScript
{
    /// <summary>
    /// Marks an input port that may be left unset, so its value arrives as null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AllowNullAttribute : Attribute
    {
    }
}
