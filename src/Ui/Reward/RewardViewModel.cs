/*
 * View model behind the reward window: it holds the options the window was opened with, picks the
 * NPC sprite, and relays rewards and animation end to the view. SetViewOptions subscribes to the
 * fly-in service's end event and OnBeforeViewClosed removes that subscription. GetRewardItems
 * raises RewardsLoaded with the stored rewards.
 */
using System;
using Ui.Base;
using Ui.Item;
using Zenject;
using Services;
using Services.Localization;
using Services.Network.Responses.MultiplayerService;
using UnityEngine;
using Services.Network;
using Services.Inventory;
using Services.CollectionsService;
using Assets.Scripts.Services;

using Random = UnityEngine.Random;

namespace Ui.Reward
{
    public class RewardViewModel : AViewModel
    {
        [Inject]
        private ILocalizationService _localizationService;

        [Inject]
        private CharacterStateService _characterStateService;

        // Доступ к картинке NPC
        [Inject]
        private ImageManager _imageManager;

        // Анимация вылета
        [Inject]
        private StatsFlyInAnimationService _statsFlyInAnimationService;

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check.
        /// </summary>
        public event Action AnimationEnded = () => {};

        public RewardViewOptions ViewOptions { get; private set; }

        /// <summary>
        /// Needs ViewOptions set first; office task and department rewards get the office manager
        /// sprite and every other type gets the same female friend sprite.
        /// </summary>
        public Sprite NPCImage {
            get {
                string spriteName = string.Empty;
                if (ViewOptions.RewardType == RewardType.OfficeTask || 
                    ViewOptions.RewardType == RewardType.Department)
                {
                    spriteName = "npc_office_manager_normal";
                }
                else
                {
                    // не для всех типов есть картинки
                    spriteName = "npc_friend_female_normal";
                }

                Sprite sprite = _imageManager.GetSprite(ImageManager.SpriteType.NpcImages,
                    spriteName);

                return sprite;
            }
        }

        public void SetViewOptions(RewardViewOptions viewOptions)
        {
            ViewOptions = viewOptions;
            // Each call adds one more subscription, so it is paired with the single removal in
            // OnBeforeViewClosed.
            _statsFlyInAnimationService.AnimationEnded += OnAnimationEnded;
        }

        public event Action<CharacterLevelChangedResponse.Rewards> RewardsLoaded = a => {};

        private void OnAnimationEnded()
        {
            AnimationEnded();
        }

        public void GetRewardItems()
        {
            RewardsLoaded(ViewOptions.Rewards);
        }

        public void Statistic()
        {
        }

        public void Share()
        {
        }

        protected override void OnBeforeViewClosed()
        {
            _statsFlyInAnimationService.AnimationEnded -= OnAnimationEnded;
        }
    }
}
