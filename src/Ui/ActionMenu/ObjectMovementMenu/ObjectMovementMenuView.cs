/*
 * The menu view for ObjectMovementMenuViewModel; its behaviour comes from AMenuView and the
 * ViewDefinition attribute.
 */
using Ui.Base;
using Ui.CharacterMenu;

namespace Ui.ActionMenu.ObjectMovementMenu
{
    [ViewDefinition("Ui/Interactions/StaticObject_Move", "interactions_staticobjects", UiLayer.Menu)]
    internal class ObjectMovementMenuView : AMenuView<ObjectMovementMenuViewModel>
    {
    }
}
