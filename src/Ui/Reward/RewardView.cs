/*
 * Reward window that shows what the player received and animates it into their stats before
 * closing. OnViewModelReady hands the view options to the view model and picks the localization
 * key set for the reward type. Any key given in the options overrides that set. It then subscribes
 * Redraw and asks the view model for rewards; the view model raises RewardsLoaded at once, so the
 * sub-view is filled during setup. Closing with reward items present starts the collect animation
 * and defers Close until the view model relays the animation-ended event. The share and statistic
 * buttons close immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Item;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Reward
{
    [ViewDefinition("Ui/Windows/Reward", "reward")]
    public class RewardView : AView<RewardViewModel>, IClosable
    {
        /// <summary>
        /// One key set per reward type, filled in the inspector; each key is used only when the
        /// view options give null for it.
        /// </summary>
        [Serializable]
        public class LocKeysSet
        {
            public RewardType RewardType;
            public string HeaderKey;
            public string CongratulationKey;
            public string RewardItemsCaptionKey;
            public string ShareButtonKey;
        }

        [SerializeField]
        private UiTextLocalizerComponent _headerTextLocalizerComponent;

        [SerializeField]
        private Image _NPCImage;

        [SerializeField]
        private UiTextLocalizerComponent _congratulationTextLocalizerComponent;

        [SerializeField]
        private UiTextLocalizerComponent _rewardItemsCaptionTextLocalizerComponent;

        [SerializeField]
        private ScrollRect _rewardItemsScrollView;

        [SerializeField]
        private RectTransform _unblockedCardsContainer;

        [SerializeField]
        private ScrollRect _unblockedCardsScrollView;

        [SerializeField]
        private Button _statisticButton;

        [SerializeField]
        private UiTextLocalizerComponent _shareButtonTextLocalizerComponent;

        [SerializeField]
        private ItemView _itemViewPrefab;

        [SerializeField]
        private List<LocKeysSet> _locKeysSets;

        [SerializeField]
        private Assets.Scripts.Ui.RewardSubView _rewardSubView;


        /// <summary>
        /// Флаг, сигнализирующий о том, что анимация вылета элементов наград, запущена, но ещё не закончена
        /// </summary>
        private bool _statsFlyInAnimationInProgress;

        protected override void OnViewModelReady()
        {
            // Must come first, since every later step reads ViewModel.ViewOptions; the options
            // passed to this window must be a RewardViewOptions or the cast throws
            // InvalidCastException.
            ViewModel.SetViewOptions((RewardViewOptions)ViewOptions);

            // заглушка, кнопка статистики пока скрыта
            _statisticButton.gameObject.SetActive(false);
            switch (ViewModel.ViewOptions.RewardType)
            {
                case RewardType.LevelUp:
                    // For level-up, the new level becomes the formatting argument of the
                    // congratulation text; this needs CharacterLevelChangedResponse, which only
                    // the level-change constructor of RewardViewOptions sets.
                    _congratulationTextLocalizerComponent.OutputObjects = new object[] {
                        ViewModel.ViewOptions.CharacterLevelChangedResponse.level.level
                    };
                    break;
                default:
                    break;
            }

            _NPCImage.sprite = ViewModel.NPCImage;

            // First throws InvalidOperationException when no set matches, so the inspector list
            // needs an entry for every reward type this window is opened with.
            LocKeysSet locKeys = _locKeysSets.First(it => it.RewardType == ViewModel.ViewOptions.RewardType);

            // Only null falls back to the per-type key; an empty string is used as given.
            _headerTextLocalizerComponent
                .SetKey(ViewModel.ViewOptions.TitleTextKey ?? locKeys.HeaderKey);
            _congratulationTextLocalizerComponent
                .SetKey(ViewModel.ViewOptions.CustomMainTextKey ?? locKeys.CongratulationKey);
            _rewardItemsCaptionTextLocalizerComponent
                .SetKey(ViewModel.ViewOptions.SubTitleTextKey ?? locKeys.RewardItemsCaptionKey);
            _shareButtonTextLocalizerComponent
                .SetKey(ViewModel.ViewOptions.ButtonTextKey ?? locKeys.ShareButtonKey);

            // Subscribed before GetRewardItems because that call raises RewardsLoaded straight
            // away; in the other order the rewards would be missed.
            ViewModel.RewardsLoaded += Redraw;
            ViewModel.GetRewardItems();
        }

        
        private void Redraw(CharacterLevelChangedResponse.Rewards rewards)
        {
            _rewardSubView.Show(rewards);
            // The unblocked cards container is hidden on every redraw.
            _unblockedCardsContainer.gameObject.SetActive(false);
        }

        public void OnStatisticButtonClick()
        {
            ViewModel.Statistic();
            Close();
        }

        public void OnShareButtonClick()
        {
            ViewModel.Share();
            Close();
        }

        // По клику на иконку примитива (кнопка закрыть или клик по фону)
        public void OnCloseButtonClick()
        {
            // With no reward items there is nothing to animate, so the window closes at once.
            if (!_rewardSubView.IsRewardItemsExist)
            {
                Close();
                return;
            }

            // Защита от повторных нажатий
            if (_statsFlyInAnimationInProgress)
            {
                return;
            }

            // The flag is never cleared, so later clicks are ignored until the window closes; the
            // handler is attached before CollectReward so the end is caught even if raised during
            // that call.
            _statsFlyInAnimationInProgress = true;
            ViewModel.AnimationEnded += OnAnimationEnded;
            _rewardSubView.CollectReward();
        }

        /// <summary>
        /// Вызывается по окончанию проигрывания анимации вылета элементов наград
        /// </summary>
        private void OnAnimationEnded()
        {
            // Detached first so this handler runs only once per collect.
            ViewModel.AnimationEnded -= OnAnimationEnded;
            Close();
        }

        protected override void OnBeforeClose()
        {
            
        }
    }
}
