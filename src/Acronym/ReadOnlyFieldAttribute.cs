/*
 * Marks a serialized field; the attribute carries no data of its own.
 */
using UnityEngine;

namespace Acronym
{
    public class ReadOnlyFieldAttribute : PropertyAttribute
    {
        public ReadOnlyFieldAttribute()
        {
        }
    }
}
