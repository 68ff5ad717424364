/*
 * Attribute for fields only that keeps one string given at the declaration and gives it back
 * solely through ToString.
 */
using System;

namespace Velvivio.Toolkit.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedAttribute : Attribute
    {
        private readonly string _attributeValue;

        public LocalizedAttribute(string attributeValue)
        {
            _attributeValue = attributeValue;
        }

        public override string ToString()
        {
            return _attributeValue;
        }
    }
}
