/*
 * Builds the menu shown for the player's own character. The view fires the opened and closed
 * signals with the character taken from the view options. The view model's first level wires some
 * buttons to open chat, profile, gift shop or office windows. Several others are inactive and have
 * no handlers. The category buttons redraw the menu with generated interaction lists, and each
 * interaction in those lists runs through InteractionsInitiationService.
 */
using System.Collections.Generic;
using Map.Objects.Characters;
using Services;
using Services.CharactersInteractions;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Chat;
using Ui.Shop;
using Zenject;
using Ui.Profile;
using Ui.Office;
using Assets.Scripts.Ui.CharacterMenu.Strategy;

namespace Ui.CharacterMenu
{
    [ViewDefinition("Ui/Interactions/MyCharacterMenuView", "interactions_playercharacter")]
    public class MyCharacterMenuView : AMenuView<MyCharacterMenuViewModel>
    {
        [Inject] private CharacterMenuOpenedSignal _characterMenuOpenedSignal;
        [Inject] private CharacterMenuClosedSignal _characterMenuClosedSignal;

        protected override void OnViewModelReady()
        {
            base.OnViewModelReady();
            // The casts assume the options are ActionMenuViewOptions that target a
            // PlayerCharacterViewModel; any other target throws InvalidCastException.
            _characterMenuOpenedSignal.Fire((PlayerCharacterViewModel)((ActionMenuViewOptions)ViewOptions).MapObjectViewModel);
        }
        protected override void OnBeforeClose()
        {
            base.OnBeforeClose();
            _characterMenuClosedSignal.Fire((PlayerCharacterViewModel)((ActionMenuViewOptions)ViewOptions).MapObjectViewModel);
        }
    }

    public class MyCharacterMenuViewModel : ACharacterMenuViewModel
    {
        protected override RelationType RelationType => RelationType.Single;

        /// <summary>
        /// Each interaction definition becomes a handler that performs it, wrapped in AppendClose
        /// like most of the window-opening buttons.
        /// </summary>
        protected override System.Func<InteractionDefinition, System.Action> ActionGenerator => (InteractionDefinition def) => AppendClose(() => { InteractionsInitiationService.PerformAction(def); });
        protected override List<MenuButtonViewModel> GetFirstLevelData(IViewOptions viewOptions)
        {
            // The id is read once here and captured by the profile button's handler.
            int targetId = ((ActionMenuViewOptions)viewOptions).MapObjectViewModel.Id;
            List<MenuButtonViewModel> state = new List<MenuButtonViewModel>();
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_messages", "icon_chat", AppendClose(() =>
            {
                UiManager.ShowChat(new ChatViewOptions(ChatType.Conversations));
            }), id: string.Empty));
            // A false strategy and no handlers make this button render greyed out, and clicking it
            // does nothing.
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_relationships", "icon_dating", null, null, new DummyStrategy<bool>(false), id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_profile", "icon_profile", AppendClose(() =>
            {
                UiManager.ShowWindow<ProfileView>(new ProfileViewOptions(targetId));
            }), id: string.Empty));
            // Unlike the other window buttons, the gift shop handler is not wrapped in
            // AppendClose.
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_gifts", "icon_gift_bundle", () =>
            {
                UiManager.ShowWindow<ShopView>(new ShopViewOptions(ShopType.Gifts));
            }, id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_office", "icon_office", AppendClose(() =>
            {
                UiManager.ShowWindow<OfficeView>(null);
            }), active: new DummyStrategy<bool>(OfficeAvalible), id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_support", "icon_complaint", null, null, new DummyStrategy<bool>(false), id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_friends", "icon_friendboard", null, null, new DummyStrategy<bool>(false), id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_flirt", "icon_peck", () =>
            {
                // The category buttons do not call AppendClose. They replace the drawn buttons
                // with the list generated for their ActionType.
                InitDrawButtons(ButtonsDataGenerator(ActionType.Flirt));
            }, id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_actions", "icon_success", () =>
            {
                InitDrawButtons(ButtonsDataGenerator(ActionType.Actions));
            }, id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_greetings", "icon_wave", () =>
            {
                InitDrawButtons(ButtonsDataGenerator(ActionType.Greetings));
            }, id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_emotions", "icon_laugh", () =>
            {
                InitDrawButtons(ButtonsDataGenerator(ActionType.Emotions));
            }, id: string.Empty));
            state.Add(new MenuButtonViewModel("interactions_playercharacter_button_dances", "icon_dancing", () =>
            {
                InitDrawButtons(ButtonsDataGenerator(ActionType.Dances));
            }, id: string.Empty));
            return state;
        }
    }
}
