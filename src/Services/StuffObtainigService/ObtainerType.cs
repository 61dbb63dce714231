/*
 * Obtaining routes, by declaration order from BuyForResources 0 to FromGift 4.
 */
namespace Services.StuffObtainigService
{
  public enum ObtainerType
  {
    BuyForResources,
    FromBundle,
    ForCollection,
    FromEvent,
    FromGift
  }
}
