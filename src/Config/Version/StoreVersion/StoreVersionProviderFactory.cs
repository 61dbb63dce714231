/*
 * Chooses a version provider by an exact, case-sensitive store name: "editor", "android" or "ios".
 * Each branch parses the semantic version, which throws on bad format, and any other name throws
 * ArgumentException.
 */
using System;

namespace Config.Version.StoreVersion
{
    public class StoreVersionProviderFactory
    {
        public static AStoreVersionProvider GetStoreVersionProvider(string storeName, string semanticVersion, uint buildNumber)
        {
            switch (storeName)
            {
                case "editor":
                    return new EditorVersionProvider(new SemanticVersion(semanticVersion), buildNumber);
                
                case "android":
                    return new AndroidStoreVersionProvider(new SemanticVersion(semanticVersion), buildNumber);
                
                case "ios":
                    return new IosStoreVersionProvider(new SemanticVersion(semanticVersion), buildNumber);
                
                default:
                    throw new ArgumentException($"Unknown store name '{storeName}'");
            }
        }
    }
}
