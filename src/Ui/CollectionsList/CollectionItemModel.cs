/*
 * Base row type for the collections list; the bundle row holds item view data.
 */
namespace Ui.CollectionsList
{
    using System.Collections.Generic;
    using Zenject;

    public class CollectionItemModel
    {
    }

    public class CollectionItemModelBundle : CollectionItemModel
    {
        public List<CollectionItemViewData> items;
    }
}
