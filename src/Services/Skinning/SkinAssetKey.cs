/*
 * A bundle path and resource name pair with value equality that identifies one skin asset, used as
 * the value type in SkinBuildParams.SkinMap.
 */
using System;

namespace Services.Skinning
{
    public class SkinAssetKey
    {
        public readonly string BundlePath;
        public readonly string ResourceName;

        public SkinAssetKey(string bundlePath, string resourceName)
        {
            BundlePath = bundlePath;
            ResourceName = resourceName;
        }

        public override int GetHashCode()
        {
            // The two strings are joined with no separator, so ("a","bc") and ("ab","c") collide
            // in the hash while Equals still separates them.
            return string.Format("{0}{1}", BundlePath, ResourceName).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SkinAssetKey key = obj as SkinAssetKey;

            if (key != null)
            {
                return key.BundlePath == BundlePath && key.ResourceName == ResourceName;
            }

            // If obj is not a SkinAssetKey, object's reference equality is used, which returns
            // false.
            return base.Equals(obj);
        }
    }
}
