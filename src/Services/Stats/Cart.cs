/*
 * Cart identifier whose single member carries the StringValue "shop".
 */
using Utils;

namespace Services.Stats
{
  public enum Cart
  {
    [StringValue("shop")] Shop
  }
}
