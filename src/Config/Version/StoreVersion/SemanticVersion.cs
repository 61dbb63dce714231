/*
 * Parses a major.minor.patch string into three unsigned parts and formats them back.
 */
using System;

namespace Config.Version.StoreVersion
{
    public class SemanticVersion
    {
        public SemanticVersion(string version)
        {
            // The string must have exactly three dot-separated parts or an ArgumentException is
            // thrown. "1.2.3-beta" passes this check but fails later, because "3-beta" does not
            // parse.
            var parts = version.Split('.');
            if (parts.Length != 3)
            {
                throw new ArgumentException($"Bad version format, expected '<major>.<minor>.<patch>', got '{version}'");
            }

            var major = parts[0];
            var minor = parts[1];
            var patch = parts[2];
            
            // uint.Parse throws on negative or non-numeric parts, and leading zeros are lost, so
            // "01.2.3" formats back as "1.2.3".
            this.Major = uint.Parse(major);
            this.Minor = uint.Parse(minor);
            this.Patch = uint.Parse(patch);
        }

        public uint Major { get; private set; }
        public uint Minor { get; private set; }
        public uint Patch { get; private set; }

        public override string ToString()
        {
            return $"{this.Major}.{this.Minor}.{this.Patch}";
        }
    }
}
