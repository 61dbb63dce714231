/*
 * Extends IModView to items: it disables items other than a listed set, re-enables them, and
 * attaches GameObjects to an item with offset, rotation and anchor, then detaches them by item id
 * and GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ui.Base
{
  public interface IItemsModView : IModView
  {
    void DisableItemsExcept(List<string> items);
    void EnableItems();

    GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset,
      Vector3 rotation, Vector2 anchor);
    void UnattachFromItem(string itemId, GameObject attachment);
  }
}
