/*
 * Builds the list of reward entries shown after a reward and starts the collect animation for
 * them. ParseRewardToRewardItems extends the base list with one entry per reward item. It finds
 * each item through the inventory service, then through the first collection that rewards it, to
 * get its small image. It then appends a win-scores entry when that value is nonzero.
 * CollectReward runs later on the views built from that list: it registers each item name with the
 * fly-in animation service, fires the signal with the item's count and target point, and plays the
 * item's squash animation.
 */
using System.Linq;
using DanceBattle.Views;
using Services;
using Services.CollectionsService;
using Services.Inventory;
using static Services.Network.ItemReceivedResponse;
using Services.Network.Responses.Base;
using UnityEngine;
using System.Collections.Generic;
using Ui;
using Ui.Customization;
using Ui.Item;
using Zenject;

namespace Assets.Scripts.Ui
{
    public class RewardSubView : DanceBattleRewardSubView
    {
        [Inject]
        private ItemInventoryService _itemInventoryService;

        [Inject]
        private CollectionsService _collectionsService;

        [Inject]
        private StatsFlyInAnimationRequaredSignal _statsFlyInAnimationRequaredSignal;

        [Inject]
        private StatsFlyInAnimationService _statsFlyInAnimationService;

        protected override List<ItemViewModel> ParseRewardToRewardItems<T>(RewardsBase<T> reward)
        {
            // Cleared before the base parse is called, so any use of it inside the base call
            // already sees false.
            ShowBigImages = false;

            var items = base.ParseRewardToRewardItems(reward);

            if (reward.Items.Count > 0)
            {
                foreach (ItemId itemId in reward.Items)
                {
                    // The item is looked up by its type plus a pair made of its definition id and
                    // pattern.
                    IItem item = _itemInventoryService.GetItem(
                        itemId.ItemType, 
                        new KeyValuePair<string, string>(itemId.ItemDefId, itemId.Pattern));

                    // Получаем коллекцию, содержащую данный предмет
                    var collection = _collectionsService.GetFirstCollectionRewardedItem(item);
                    // An item with no rewarding collection, or whose key is absent from that
                    // collection, is logged and skipped, so it gets no entry and the loop goes on.
                    if (collection == null)
                    {
                        Debug.LogError($"[RewardSubView] Collections service do not contain collection with item: {item.I18NKey}");
                        continue;
                    }

                    // Из коллекции получаем полные данные о предмете (изображения и т.д.)
                    var collectionItem = collection.CollectionItems.FirstOrDefault(x => x.NameI18N == item.I18NKey);
                    if (collectionItem == null)
                    {
                        Debug.LogError($"[RewardSubView] Collection items do not contain item with name: {item.I18NKey}");
                        continue;
                    }

                    // Counts entries in the collection that share the same localization key, not
                    // occurrences in the reward: a collection listing that key twice gives count 2
                    // even if the reward holds it once.
                    var count = collection.CollectionItems.Count(x => x.NameI18N == item.I18NKey);

                    items.Add(new ItemViewModel(collectionItem.SmallImage, count));
                }
            }

            // Zero adds nothing; 15 win scores append one WinScores entry with count 15 after all
            // item entries.
            if (reward.WinScores != default(int))
            {
                items.Add(new ItemViewModel(ItemName.WinScores, reward.WinScores));
            }

            return items;
        }

        public void CollectReward()
        {
            // Walks the item views built by the sub-view, so it only has effect after Show has
            // filled them; each name is registered as awaiting an animated change before its
            // signal fires.
            foreach (var itemView in _itemViews)
            {
                // Подготовка для вылета
                _statsFlyInAnimationService.ItemNamesAwaitingOfChangingWithAnimation.Add(itemView.ViewModel.ItemName);
                _statsFlyInAnimationRequaredSignal.Fire(
                    new StatsAnimationParameters(itemView.ViewModel.ItemName,
                        itemView.ViewModel.Count,
                        itemView.ImageDestinationPoint));

                // Проигрывание анимации
                itemView.PlaySquashingAnimation();
            }
        }
    }
}
