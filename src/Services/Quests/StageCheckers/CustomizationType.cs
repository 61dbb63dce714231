/*
 * Customization areas by declaration order: Wardrobe 0, BeautySalon 1, Interior 2.
 */
namespace Services.Quests.StageCheckers
{
  public enum CustomizationType
  {
    Wardrobe,
    BeautySalon,
    Interior
  }
}
