/*
 * A pop-up window for bundle details, registered under its prefab path at the PopUp layer. Reward
 * entries are instantiated from a named item prefab into a grid, and the window keeps a list of
 * them. Both the buy button and the close button close the window.
 */
using System.Collections.Generic;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Item;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Shop
{
    [ViewDefinition("Ui/Windows/Shop/BundleInfo", "bundlepreview", UiLayer.PopUp)]
    public class BundleInfoView : AView<BundleInfoViewModel>, IClosable
    {
        [SerializeField] private Text _headerText;

        [SerializeField] private Image _bundleImage;

        [SerializeField] private GridLayoutGroup _rewardItemsContainer;

        [SerializeField] private Text _buyButtonText;

        [SerializeField] private NamedItemView _namedItemViewPrefab;

        private List<NamedItemView> _rewardItemsViews;

        protected override void OnViewModelReady()
        {
            // A new list is made each time the view model becomes ready, so earlier entries are no
            // longer tracked.
            _rewardItemsViews = new List<NamedItemView>();
        }

        private void DestroyViews(List<IView> views)
        {
            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }
        }

        private void InstantiateElement(ItemViewModel viewModel)
        {
            var itemView = Instantiate(_namedItemViewPrefab);
            itemView.SetViewModel(viewModel);

            // The entry is placed under the grid layout, which arranges it. It is then recorded in
            // the list of reward views.
            itemView.transform.SetParent(_rewardItemsContainer.transform);
            _rewardItemsViews.Add(itemView);
        }

        public void OnBuyButtonClick()
        {
            // The click is logged to the console before the window closes.
            print("OnBuyButtonClick");
            Close();
        }

        public void OnCloseButtonClick()
        {
            Close();
        }

        protected override void OnBeforeClose()
        {
        }
    }
}
