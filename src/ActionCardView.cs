/*
 * Displays an action card by loading the view model's icon from the interaction_menu resources
 * into the sprite handler and setting the name's localization key.
 */
using Services.Resource;
using Ui.Shop.BundleOpening;
using Ui.Utils;
using Ui.Utils.FutureHandlers;
using UnityEngine;
using Zenject;

public class ActionCardView : MonoBehaviour
{
    [SerializeField] private UiTextLocalizerComponent _actionName;

    [SerializeField] private FutureSpriteHandler _futureSpriteHandler;

    public void SetViewModel(ActionCardViewModel actionCardViewModel, ResourcesService resourcesService)
    {
        // The sprite file name is the view model's SpriteName with ".png" appended, so an icon
        // named "wave" loads "wave.png".
        _futureSpriteHandler.SetFuture(resourcesService.Load<Sprite>("interaction_menu",
            $"{actionCardViewModel.SpriteName}.png"));
        _actionName.SetKey(actionCardViewModel.NameKey);
    }
}
