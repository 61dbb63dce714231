/*
 * Exposes the selected button's GameObject and raises GameObject events on selection and on
 * instant pointer repositioning.
 */
using System;
using UnityEngine;

namespace Ui.Utils.ASelector
{
    public interface ISelectorView
    {
        event Action<GameObject> ButtonSelected;
        event Action<GameObject> InstantPointerRepositionRequired;
        
        GameObject SelectedButtonGameObject { get; }
    }
}
