/*
 * Describes an obtainable item: its price, type, id, text key, preview image and bundle path, and
 * color pattern. It also lists the obtainers offering it, and ObtainedFromBundle tests it against
 * a bundle-opening response.
 */
using Network.Responses;
using Skinning;
using System.Collections.Generic;

namespace Services.StuffObtainigService
{
  public interface IObtainableItem
  {
    int Price { get; }
    
    ItemType ItemType { get; }
    
    string ItemId { get; }
    
    string I18NKey { get; }
    
    string PrevievImage { get; }
    
    string PreviewAssetBundlePath { get; }

    PatternDefinition ColorPattern { get; }
    
    bool ObtainedFromBundle(BundleOpeningResponse bundleOpeningResponse);

    IEnumerable<IObtainer> Obtainers { get; }
  }
}
