/*
 * Map element identifiers, each carrying its string through a StringValue attribute. Shop's "shop"
 * is the same string that Cart.Shop carries, so the enum type, not the string alone, tells the two
 * apart.
 */
using Utils;

namespace Services.Stats
{
  public enum MapElement
  {
    [StringValue("residential")] Residential,
    [StringValue("shop")] Shop,
    [StringValue("home")] Home,
    [StringValue("garage")] Garage,
    [StringValue("beauty")] Beauty,
    [StringValue("office")] Office,
    [StringValue("street")] Street,
    [StringValue("cafe")] Cafe,
    [StringValue("club")] Club,
    [StringValue("casino")] Casino,
    [StringValue("gambling")] Gambling,
    [StringValue("background")] Background
  }
}
