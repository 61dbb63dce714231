using System;

namespace Utils
{
    /// <summary>
    /// The string an enum value stands for; read with GetStringValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValue : Attribute
    {
        public StringValue(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
