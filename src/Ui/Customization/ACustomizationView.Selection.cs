/*
 * Drives the selection side of a customization window. Once the view model is ready, it caches
 * each category's subcategories and subscribes to the three selectors and to the view model's
 * events. It then fills the category selector with the first category preselected and slides both
 * panels in. Changing category re-initialises the subcategories, changing subcategory rebuilds the
 * item cards and selects one, and changing pattern asks the view model to switch item.
 * OnBeforeClose undoes the same subscriptions, then clears the cards and returns the pattern
 * buttons to their pool.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Ui.Customization
{
    /// <summary>
    /// The selection half of a customization window: categories, subcategories, the item cards of
    /// the chosen subcategory, and the patterns of the chosen item.
    /// </summary>
    public abstract partial class ACustomizationView<T>
    {
        protected override void OnViewModelReady()
        {
            var categorization = ViewModel.CategoryServiceInstance;
            foreach (var category in categorization.GetAllCategories())
            {
                // Indexer assignment, so a category listed twice keeps its last subcategory set
                // instead of throwing.
                _categories[category] = categorization.GetSubcategories(category);
            }

            _categorySelector.Value.Changed += OnCategoryChanged;
            _subcategorySelector.Value.Changed += OnSubcategoryChanged;
            _itemPatternSelector.Value.Changed += OnPatternChanged;
            ViewModel.OnRightPanelUpdated += UpdateRightCard;
            ViewModel.CloseRequired += ShowClosingAnimation;

            // The first cached category is preselected; if there are no categories at all, First
            // throws.
            _categorySelector.CreateButtonsValues(_categories.Keys, _categories.Keys.First(),
                x => ViewModel.categoryButtonFactory.Create(x, categorization));

            // Both panels slide in over half a second with the decelerating OutCubic ease.
            _leftPanel.DOAnchorPos(_leftPanelShownPosition, 0.5f).SetEase(Ease.OutCubic);
            _rightPanel.DOAnchorPos(_rightPanelShownPosition, 0.5f).SetEase(Ease.OutCubic);
        }

        protected override void OnBeforeClose()
        {
            _categorySelector.Value.Changed -= OnCategoryChanged;
            _subcategorySelector.Value.Changed -= OnSubcategoryChanged;
            _itemPatternSelector.Value.Changed -= OnPatternChanged;
            ViewModel.OnRightPanelUpdated -= UpdateRightCard;
            ViewModel.CloseRequired -= ShowClosingAnimation;
            _unsubscribeObtained?.Invoke();
            ClearContent();
            _itemPatternSelector.ReturtButtonsToPool();
        }

        private void OnCategoryChanged(string category)
        {
            InitSubcategories();
        }

        /// <summary>
        /// Shows the subcategory's cards and selects the owned or worn item, else the first.
        /// </summary>
        private void OnSubcategoryChanged(string subcategory)
        {
            // Old cards go first, so the content never mixes two subcategories.
            ClearContent();
            var subcategoryItems = ViewModel.GetItems(_categorySelector.Value.Value, subcategory).ToList();
            subcategoryItems.ForEach(it => InstantiateElement(it));
            // The empty message shows exactly when the subcategory has no items, and in that case
            // nothing is selected.
            _contentIsEptyMessageRectTransform.gameObject.SetActive(!subcategoryItems.Any());
            if (!subcategoryItems.Any())
            {
                return;
            }

            // The view's own selection and the view model's are both given the same item, view
            // first.
            var selected = SelectedItem(subcategoryItems);
            OnItemSelected(selected);
            ViewModel.OnItemSelected(selected);
        }

        private void OnPatternChanged(IItem item)
        {
            // A null pattern and a re-pick of the already selected item are both ignored, so no
            // redundant selection reaches the view model.
            if (item != null && item != ViewModel.SelectedItem)
            {
                ViewModel.OnPatternSelected(item);
            }
        }

        /// <summary>
        /// One pattern button per variant of the item, from the pool, with the item's own
        /// pattern selected.
        /// </summary>
        private void InitPatternSelector(IItem item)
        {
            // Without variants from the view model, the item alone forms the list, giving one
            // button.
            var variants = ViewModel.SelectedIdItems ?? new[] { item };
            _itemPatternSelector.CreateButtonsValues(variants, item,
                x => ViewModel.ColorpatternButtonViewPool.Spawn(x),
                button =>
                {
                    // Runs for each button the selector drops: the button's own cleanup runs
                    // before the button goes back to the pool.
                    button.ReturnToPool();
                    ViewModel.ColorpatternButtonViewPool.Despawn(button);
                });
        }
    }
}
