/*
 * An attribute that records a Type; the monitors here use it to name the component their
 * constructor takes.
 */
using System;

namespace Acronym
{
    public class MonitorTargetAttribute : Attribute
    {
        private readonly Type type;

        public MonitorTargetAttribute(Type type)
        {
            this.type = type;
        }

        public Type Type { get { return type; } }
    }
}
