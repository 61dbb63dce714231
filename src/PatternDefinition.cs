/*
 * Holds a pattern's id and optional primary and secondary colors as read from JSON, plus a shared
 * default pattern that has no colors.
 */
using Newtonsoft.Json;
using UnityEngine;
using Utils.Serialization;

public class PatternDefinition
{
    /// <summary>
    /// Shared fallback with only its Id set, so Colors is null and both Colorless and IsDefault are
    /// true. DefaultPatternId is a const, so declaring it after this initializer is fine.
    /// </summary>
    public static PatternDefinition Default = new PatternDefinition {Id = DefaultPatternId };
    private const string DefaultPatternId = "default";

    [JsonProperty("pattern_id")]
    public string Id { get; private set; }
    
    [JsonProperty("colors")]
    public ColorsData Colors { get; private set; }
    
    public bool Colorless => Colors == null;
    public bool IsDefault => Id == DefaultPatternId;
    
    public bool SameId(PatternDefinition obj)
    {
        return true;
    }
    
    public class ColorsData
    {
        public ColorsData(Color primaryColor, Color secondaryColor)
        {
            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
        }
        [JsonProperty("primary")]
        [JsonConverter(typeof(UnityColorConverter))]
        public Color PrimaryColor { get; private set; }

        [JsonProperty("secondary")]
        [JsonConverter(typeof(UnityColorConverter))]
        public Color SecondaryColor { get; private set; }
    }
}
