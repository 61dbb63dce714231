/*
 * View item that takes a CollectionItemModel through SetData and clears it through UnsetData.
 */
namespace Ui.CollectionsList
{
  public interface ICollectionViewItem
  {
    void SetData(CollectionItemModel collectionItemModel);
    void UnsetData();
  }
}
