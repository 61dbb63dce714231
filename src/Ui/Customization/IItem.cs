/*
 * Extends IObtainableItem with customization state: a definition, a limit, a pattern maximum, a
 * subcategory and a not-obtainable reason. It also gathers the items that share its id.
 */
using Services.StuffObtainigService;
using Skinning;
using System.Collections.Generic;
using Ui.Customization;
using UnityEngine.Serialization;
using Utils;

namespace Ui.Customization
{
  public interface IItem : IObtainableItem
  {
    AItemDefinition Definition { get; }

    /// <summary>
    /// Counts and flags are ObservedValue wrappers rather than plain values: obtained and used
    /// counts, pattern counts, novelty and same-id-put-on.
    /// </summary>
    ObservedValue<int> Obtained { get; }
    
    int PatternsMax { get; }
    
    ObservedValue<int> ObtainedPatternsCount { get; }

    ObservedValue<bool> IsNovelty { get; }
    
    ObservedValue<bool> IsSameNovelty { get; }
    
    ObservedValue<int> Used { get; }
    
    ObservedValue<int> UsedOfThisType { get; }
    
    ObservedValue<bool> IsSameIdPutOn { get; }

    IEnumerable<IItem> AllItemsWithThisId { get; }

    int Limit { get; }

    string Subcategory { get; }

    string NotObtainableReason { get; }
  }
}
