/*
 * A slot name and placeholder name pair with value equality, so two separately built keys with the
 * same strings match as dictionary or set keys.
 */
using System;

namespace Services.Skinning
{
    public class AttachmentKey
    {
        public readonly string SlotName;
        public readonly string PlaceholderName;

        public AttachmentKey(string slotName, string placeholderName)
        {
            SlotName = slotName;
            PlaceholderName = placeholderName;
        }

        public override int GetHashCode()
        {
            // The hash joins the two strings with no separator, so ("ab","c") and ("a","bc") share
            // a hash, but Equals still tells them apart.
            return string.Format("{0}{1}", SlotName, PlaceholderName).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            AttachmentKey key = obj as AttachmentKey;

            if (key != null)
            {
                return key.SlotName == SlotName && key.PlaceholderName == PlaceholderName;
            }

            // If obj is not an AttachmentKey, object's reference equality is used, which returns
            // false.
            return base.Equals(obj);
        }
    }
}
