/*
 * Byte-backed gender flags in which Unisex is Male|Female, 3. Rarity runs from Common 0 to Mythic
 * 4.
 */
using System;
using Newtonsoft.Json;

namespace Skinning.Clothes
{
  [Flags]
  public enum ClothesBelonging : byte
  {
    Male = 1 << 0,
    Female = 1 << 1,
    Unisex = Male | Female
  }

  public enum Rarity
  {
    Common = 0,
    Uncommon,
    Rare,
    Epic,
    Mythic
  }
}
