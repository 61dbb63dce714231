using Map.Objects;
using UnityEngine;
using Ui.Base;

namespace Ui.ActionMenu
{
    /// <summary>
    /// Carries the map object the menu is opened for and the offset used to place the menu.
    /// </summary>
    public sealed class ActionMenuViewOptions : IViewOptions
    {
        public ActionMenuViewOptions(IMapObjectModel mapObjectViewModel, Vector3 offset)
        {
            MapObjectViewModel = mapObjectViewModel;
            Offset = offset;
        }

        public IMapObjectModel MapObjectViewModel { get; private set; }
        public Vector3 Offset { get; private set; }
    }
}
