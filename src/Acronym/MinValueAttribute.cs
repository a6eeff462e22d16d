/*
 * Carries a float minimum for a serialized field, readable through Value by whatever code inspects
 * the attribute.
 */
using UnityEngine;

namespace Acronym
{
    public class MinValueAttribute : PropertyAttribute
    {
        private float value;
        public MinValueAttribute(float value)
        {
            this.value = value;
        }

        public float Value
        {
            get
            {
                return value;
            }
        }
    }
}
