/*
 * Skin-part definition holding read-only PatternDefinition patterns, a lookup by name, and a
 * MetaSlot string.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Zenject;

namespace Skinning
{
  public interface ISkinPartDefinition : IDefinition
  {
    ReadOnlyCollection<PatternDefinition> Patterns { get; }
    PatternDefinition GetPatternByName(string name);
    string MetaSlot { get; }
  }
}
