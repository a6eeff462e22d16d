/*
 * Carries a float maximum for a serialized field, readable through Value by whatever code inspects
 * the attribute.
 */
using UnityEngine;

namespace Acronym
{
    public class MaxValueAttribute : PropertyAttribute
    {
        private float value;
        public MaxValueAttribute(float value)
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
