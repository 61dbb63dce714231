/*
 * Main-screen element identifier with a single member carrying the StringValue "map_button".
 */
using Utils;

namespace Services.Stats
{
  public enum MainScreenElement
  {
    [StringValue("map_button")] MapButton
  }
}
