using System;
using System.Collections.Generic;
using Map.Objects;
using UnityEngine;
using Ui.Base;
using Ui.CharacterMenu;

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

        /// <summary>
        /// Asks the open menu to show these buttons instead of its own.
        /// </summary>
        public event Action<IEnumerable<MenuButtonViewModel>> OnRedraw = buttons => { };
    }
}
