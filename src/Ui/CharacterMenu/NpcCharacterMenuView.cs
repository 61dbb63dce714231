/*
 * Builds the menu for a non-player character, which has a single talk button. That button opens
 * the NPC's dialog and records the click when a dialog exists. Otherwise it shows a neutral
 * notice. Both paths are wrapped in AppendClose.
 */
using System.Collections.Generic;
using Assets.Scripts.Ui.CharacterMenu.Strategy;
using Map.Objects.Characters;
using Services.Dialogs;
using Services.Network;
using Services.Quests;
using Services.Stats;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Mainscreen;
using Zenject;

namespace Ui.CharacterMenu
{
    [ViewDefinition("Ui/Interactions/NpcCharacterMenuView", "interactions_nonplayercharacter")]
    public class NpcCharacterMenuView : AMenuView<NpcCharacterMenuViewModel>
    {
    }

    public class NpcCharacterMenuViewModel : AMenuViewModel
    {
        [Inject] private NetworkService _networkService;
        [Inject] private QuestsManager _questsManager;
        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] private StatService _statService;
        [Inject] private DialogEngine _dialogEngine;

        public override bool ShowDummyButtons => false;

        protected override List<MenuButtonViewModel> GetFirstLevelData(IViewOptions viewOptions)
        {
            // This cast assumes the menu target is an NpcViewModel; any other target throws
            // InvalidCastException.
            var npcViewModel = (NpcViewModel)(((ActionMenuViewOptions)viewOptions).MapObjectViewModel);
            var result = new List<MenuButtonViewModel>();

            result.Add(new MenuButtonViewModel("interactions_nonplayercharacter_button_talk_to", "icon_laugh", AppendClose(() =>
                {
                    _dialogEngine.ShowDialogForNpc(npcViewModel.BaseId);
                    _statService.TrackButtonClicked("interactions_nonplayercharacter", Buttons.NpcMenuTalkTo);
                }), AppendClose(() =>
                {
                    _contextMessageManager.ShowNeutral("notice_npc_without_quests");
                }), active: new DummyStrategy<bool>(_dialogEngine.HavingNpcDialog(npcViewModel.BaseId))));

            return result;
        }
    }
}
