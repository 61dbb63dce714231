/*
 * Gender flags: Male 1 and Female 2, which combine to 3.
 */
using System;

namespace Skinning.BodyParts
{
  [Flags]
  public enum BodyPartBelonging
  {
    Male = 1 << 0,
    Female = 1 << 1
  }
}
