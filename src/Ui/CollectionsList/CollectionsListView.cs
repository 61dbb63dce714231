/*
 * Drives the collections list panel: it wires the subcategory selector, the completed-count label
 * and the close/back signal to the view model, and turns the filter, sort and search controls into
 * rebuilt scroller data. Each toggle records a choice and calls RebuildList, which has the view
 * model build a new DataModel and HeadersIndexes and then hands the new list to the scroller
 * delegate. The view model replaces DataModel on each rebuild, so the delegate must receive the
 * list again through ReloadData after every change.
 */
namespace Ui.CollectionsList
{
    using System.Linq;
    using Base;
    using Collection;
    using Customization;
    using EnhancedUI.EnhancedScroller;
    using Services;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;
    using Zenject;
    
    [ViewDefinition("Ui/Panels/Collections/CollectionsList", "collectionsList")]
    public class CollectionsListView : AView<CollectionsListViewModel>
    {
        [SerializeField] private SubCategorySelector _subcategorySelector;
        [SerializeField] private CollectionsScrollerDelegate _scrollerDelegate;
        [SerializeField] private TextMeshProUGUI collectedText;

        [SerializeField] private GameObject _filterMenu;
        [SerializeField] private InputField _searchInputField;

        private bool _filterMenuShow;
        private bool _sortIncrease;
        private Available _available;

        protected override void OnViewModelReady()
        {
            // Buttons are built from GetAllSubcategories, with its first entry as the initial
            // value.
            _subcategorySelector.CreateButtonsValues(
                ViewModel.CategoriesService.Collections.GetAllSubcategories(),
                ViewModel.CategoriesService.Collections.GetAllSubcategories().First(), 
                x => ViewModel.SubCategoryButtonFactory.Create(x, ViewModel.CategoriesService.Collections));

            // Selecting a subcategory scrolls to that type's header; see OnSelectorChanged.
            _subcategorySelector.Value.Changed += OnSelectorChanged;

            ViewModel.CollectionsService.CompletedCollectionsCount.Changed += CompletedCollectionsCountOnChanged;
            // Called once directly so the label shows the current count before any change event.
            CompletedCollectionsCountOnChanged(ViewModel.CollectionsService.CompletedCollectionsCount.Value);

            ViewModel.CollectionViewClosedSignal += HandleSignal;
            // The view model calls this when a collection is clicked, hiding this panel while the
            // collection window is shown.
            ViewModel.CollectionListViewHided += () => gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Each toggle handler acts only when called with true, so turning a toggle off does
        /// nothing and only the newly chosen option rebuilds the list.
        /// </summary>
        public void OnToggleAll(bool value)
        {
            if (!value)
            {
                return;
            }
            _available = Available.All;
            RebuildList();
        }

        public void OnToggleCompleted(bool value)
        {
            if (!value)
            {
                return;
            }
            _available = Available.Copleted;
            RebuildList();
        }

        public void OnToggleUncompleted(bool value)
        {
            if (!value)
            {
                return;
            }
            _available = Available.Uncompleted;
            RebuildList();
        }

        public void OnToggleIncrease(bool value)
        {
            if (!value)
            {
                return;
            }
            _sortIncrease = true;
            RebuildList();
        }

        public void OnToggleDecrease(bool value)
        {
            if (!value)
            {
                return;
            }
            _sortIncrease = false;
            RebuildList();
        }

        /// <summary>
        /// Order matters: the completion filter saves the state that the sort orders in place, and
        /// the search then builds DataModel from that sorted state.
        /// </summary>
        private void RebuildList()
        {
            // _available starts as All and _sortIncrease as false, so the first rebuild uses no
            // completion filter and sorts from most collected items to fewest.
            switch(_available)
            {
                case Available.All:
                    ViewModel.CreateDataModelUnfiltered();
                    break;
                case Available.Copleted:
                    ViewModel.CreateDataModelCompleted();
                    break;
                case Available.Uncompleted:
                    ViewModel.CreateDataModelUncompleted();
                    break;
            }
            // The sort rebuilds DataModel without the search, so the search comes after it.
            ViewModel.SortByCollectedItems(_sortIncrease);
            ViewModel.CreateDataModelSearch(_searchInputField.text);
            _scrollerDelegate.ReloadData(ViewModel.DataModel);
        }
        
        /// <summary>
        /// Init must come first because it sets the scroller's delegate and visibility handler; the
        /// view model already built an unfiltered DataModel during injection.
        /// </summary>
        private void Start()
        {
            _scrollerDelegate.Init(ViewModel.DataModel);
            RebuildList();
        }

        protected override void OnBeforeClose()
        {
            // Removes the selector, signal and count handlers added in OnViewModelReady.
            _subcategorySelector.Value.Changed -= OnSelectorChanged;
            ViewModel.CollectionViewClosedSignal -= HandleSignal;
            ViewModel.CollectionsService.CompletedCollectionsCount.Changed -= CompletedCollectionsCountOnChanged;
        }

        /// <summary>
        /// HeadersIndexes comes from the latest rebuild; a type missing from it, such as one
        /// filtered out of the list, is ignored rather than scrolled to.
        /// </summary>
        private void OnSelectorChanged(string collectionType)
        {
            if (ViewModel.HeadersIndexes.ContainsKey(collectionType))
            {
                _scrollerDelegate.scroller.JumpToDataIndex(ViewModel.HeadersIndexes[collectionType]);
            }
        }

        /// <summary>
        /// Searches the saved state, so the current completion filter and sort order stay in effect
        /// without a full rebuild.
        /// </summary>
        public void OnSearchEndEdit(string searchString)
        {
            ViewModel.CreateDataModelSearch(searchString);
            _scrollerDelegate.ReloadData(ViewModel.DataModel);
        }

        public void SwitchFilterMenu()
        {
            // Each call flips the menu between shown and hidden.
            _filterMenuShow = !_filterMenuShow;
            _filterMenu.SetActive(_filterMenuShow);
        }

        /// <summary>
        /// Close closes this panel; Back reactivates it after the collection window is left; any
        /// other value only logs an error.
        /// </summary>
        public void HandleSignal(CollectionViewClosedType type)
        {
            switch (type)
            {
                case CollectionViewClosedType.Close:
                    Close();
                    break;
                case CollectionViewClosedType.Back:
                    gameObject.SetActive(true);
                    break;
                default:
                    Debug.LogError("something going wrong!");
                    break;
            }  
        }

        /// <summary>
        /// Example: 2 of 10 collections completed shows "2/10".
        /// </summary>
        private void CompletedCollectionsCountOnChanged(int collectionsComplete)
        {
            collectedText.text = string.Format("{0}/{1}", collectionsComplete,
                ViewModel.CollectionsService.CollectionsCount);   
        }

        /// <summary>
        /// Which completion filter RebuildList applies.
        /// </summary>
        private enum Available
        {
            All,
            Copleted,
            Uncompleted
        }
    }
}
