/*
 * A character gender and skeleton orientation pair with value equality, so it can be used as a
 * lookup key.
 */
using System;

namespace Services.Skinning
{
    public class SkeletonKey
    {
        public readonly Map.Objects.Characters.CharacterGender Gender;
        public readonly SkeletonOrientation Orientation;

        public SkeletonKey(Map.Objects.Characters.CharacterGender gender, SkeletonOrientation orientation)
        {
            Gender = gender;
            Orientation = orientation;
        }

        public override int GetHashCode()
        {
            // The hash comes from the string forms of both values, so keys that compare equal
            // produce the same string and the same hash.
            return string.Format("{0}{1}", Gender, Orientation).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SkeletonKey key = obj as SkeletonKey;

            if (key != null)
            {
                return key.Gender == Gender && key.Orientation == Orientation;
            }

            // If obj is not a SkeletonKey, object's reference equality is used, which returns
            // false.
            return base.Equals(obj);
        }
    }
}
