using System;

namespace Utils.Attributes
{
    /// <summary>
    /// A label on a class, such as "UI" or "Gesture", telling what a tutorial piece or UI element
    /// is about.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public class TagAttribute : Attribute
    {
        public TagAttribute(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; private set; }
    }
}
