/*
 * Sprite origins by declaration order: Bundle 0 and Interaction 1.
 */
namespace Services.StuffObtainigService
{
  public enum SpriteSource
  {
    Bundle,
    Interaction
  }
}
