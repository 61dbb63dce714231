/*
 * Checks that the version provider factory picks per-store behaviour from a lowercase store name
 * and rejects malformed input.
 */
using System;
using Config.Version.StoreVersion;
using Xunit;

namespace Game.Tests
{
    public class StoreVersionTests
    {
        [Fact]
        public void EachStoreReportsItsOwnInternalVersion()
        {
            Assert.Equal("1.4.2", StoreVersionProviderFactory.GetStoreVersionProvider("android", "1.4.2", 37).PublicVersion);
            // Android's internal version is the build number alone, while ios and editor join it
            // to the public version with a dot.
            Assert.Equal("37", StoreVersionProviderFactory.GetStoreVersionProvider("android", "1.4.2", 37).InternalVersion);
            Assert.Equal("1.4.2.37", StoreVersionProviderFactory.GetStoreVersionProvider("ios", "1.4.2", 37).InternalVersion);
            Assert.Equal("1.4.2.37", StoreVersionProviderFactory.GetStoreVersionProvider("editor", "1.4.2", 37).InternalVersion);
        }

        [Fact]
        public void MalformedVersionsAndStoresAreRefused()
        {
            Assert.Throws<ArgumentException>(() => new SemanticVersion("1.2"));
            Assert.Throws<OverflowException>(() => new SemanticVersion("1.-2.3"));
            // Store names are matched by case, so "Android" is refused though "android" works.
            Assert.Throws<ArgumentException>(() => StoreVersionProviderFactory.GetStoreVersionProvider("Android", "1.0.0", 1));
        }
    }
}
