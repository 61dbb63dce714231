/*
 * Turns a reward into a row of item views, one per entry that the parse step returns. Each Show
 * call destroys the previous row first, so the container only ever holds the items of the last
 * reward shown.
 */
using System.Collections.Generic;
using Services.Network.Responses.Base;
using Ui.Item;
using UnityEngine;

namespace Assets.Scripts.Ui
{
    /// <summary>
    /// A row of reward items: money, bundles, experience, charisma and rating of a reward, one
    /// item view each.
    /// </summary>
    public class DanceBattleRewardSubView : MonoBehaviour
    {
        [SerializeField] private ItemView _itemViewPrefab;
        [SerializeField] private Transform _itemsContainer;

        protected readonly List<ItemView> _itemViews = new List<ItemView>();

        protected bool ShowBigImages { get; set; } = true;

        public bool IsRewardItemsExist
        {
            get { return _itemViews.Count > 0; }
        }

        public void Show<T>(RewardsBase<T> reward) where T : BundleData
        {
            // Without this, a second Show would add its items after the first reward's items.
            Clear();
            foreach (var viewModel in ParseRewardToRewardItems(reward))
            {
                // False keeps the prefab's local layout under the container rather than its world
                // position.
                var itemView = Instantiate(_itemViewPrefab, _itemsContainer, false);
                itemView.gameObject.SetActive(true);
                // Set before the view model so that the item draws at this size.
                itemView.ShowBigImage = ShowBigImages;
                itemView.SetViewModel(viewModel);
                _itemViews.Add(itemView);
            }
        }

        public void Clear()
        {
            _itemViews.ForEach(it => Destroy(it.gameObject));
            _itemViews.Clear();
        }

        /// <summary>
        /// Subclasses can change which items appear; the default takes the reward's own list.
        /// </summary>
        protected virtual List<ItemViewModel> ParseRewardToRewardItems<T>(RewardsBase<T> reward) where T : BundleData
        {
            return reward.ToItemViewModels();
        }
    }
}
