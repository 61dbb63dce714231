/*
 * View controls that can be disabled except for listed element ids and then re-enabled.
 * GameObjects are attached to an element with offset, rotation and anchor, and removed by passing
 * the attached GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ui.Base
{
  public interface IModView
  {
    void DisableControlsExcept(List<string> elements);
    void EnableControls();
    GameObject Attach(string elementId, string attachmentId, Vector3 offset,
      Vector3 rotation, Vector2 anchor);
    void Unattach(GameObject attachment);
  }
}
