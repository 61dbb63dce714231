/*
 * Options object that carries the collection the collection view opens on.
 */
namespace Ui.Collection
{
    using Services.CollectionsService;
    using Ui.Base;

    public class CollectionViewOptions : IViewOptions
    {
        public CollectionViewOptions(Collection collection)
        {
            Collection = collection;
        }

        public Collection Collection { get; private set; }
    }
}
