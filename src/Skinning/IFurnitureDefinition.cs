/*
 * Definition holding a read-only list of StaticObjectPatternDefenition patterns, with a lookup of
 * one pattern by name.
 */
using System.Collections.ObjectModel;
using Map.Objects.Static.Definitions;

namespace Skinning
{
  public interface IFurnitureDefinition : IDefinition
  {
    ReadOnlyCollection<StaticObjectPatternDefenition> Patterns { get; }
    StaticObjectPatternDefenition GetPatternByName(string name);
  }
}
