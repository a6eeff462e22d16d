/*
 * Tags a serialized field with a method name, stored as a plain string and exposed through
 * MethodName.
 */
using UnityEngine;

namespace Acronym
{
    public class OnFloatValueChangedAttribute : PropertyAttribute
    {
        private string methodName;
        public OnFloatValueChangedAttribute(string methodName)
        {
            this.methodName = methodName;
        }

        public string MethodName
        {
            get
            {
                return methodName;
            }
        }
    }
}
