/*
 * Extension that returns the text of the single StringValue attribute placed on an enum member.
 */
using System;

namespace Utils
{
    public static class StringEnumExtension
    {
        public static string GetStringValue(this Enum e)
        {
            // Looks up the field named by ToString, so a value without a matching member, such as
            // an undefined number, finds no field and throws NullReferenceException.
            var attributes = e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(StringValue), false);
            
            if (attributes.Length == 0)
            {
                throw new ArgumentException($"Enum value '{e}' has no StringValue attribute");
            }
            
            if (attributes.Length > 1)
            {
                throw new ArgumentException($"Enum value '{e}' has multiple StringValue attributes");
            }
            
            return (attributes[0] as StringValue).Value;
        }        
    }
}
