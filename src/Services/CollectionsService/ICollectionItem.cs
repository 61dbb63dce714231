/*
 * A collection item with a small sprite, an image bundle path, a preview image and an I18N name,
 * observed Obtained and Price values that listeners can watch, and an Obtain method.
 */
using Services.StuffObtainigService;
using UnityEngine;
using Utils;

namespace Services.CollectionsService
{
    public interface ICollectionItem
    {
        Sprite SmallImage { get; }
        string ImageBundlePath { get; }
        string PreviewImage { get; }
        string NameI18N { get; }
        ObservedValue<bool> Obtained { get; }
        ObservedValue<int> Price { get; }
        void Obtain();
    }
}
