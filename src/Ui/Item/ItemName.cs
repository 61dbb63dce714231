/*
 * Item kind names. Declaration order sets the values, so removing the LEGACY_ members would shift
 * every later value.
 */
namespace Ui.Item
{
  public enum ItemName
  {
    LEGACY_Reputation,
    Charisma,
    LEGACY_Comfort,
    Rating,
    Coin,
    Buck,
    Recyclate,
    ColorPattern,
    Card,
    Room,
    Action,
    Bundle,
    Level,
    Experience,
    Item,
    WinScores
  }
}
