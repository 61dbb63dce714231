/*
 * A collection item that also exposes the IObtainableItem behind it.
 */
using Services.StuffObtainigService;

namespace Services.CollectionsService
{
    public interface IObtainableCollectionItem : ICollectionItem
    {
        IObtainableItem ObtainableItem { get; }
    }
}
