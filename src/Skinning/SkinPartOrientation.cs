/*
 * Two orientation values by declaration order: NW is 0 and SW is 1.
 */
namespace Skinning
{
  public enum SkinPartOrientation
  {
    NW,
    SW
  }
}
