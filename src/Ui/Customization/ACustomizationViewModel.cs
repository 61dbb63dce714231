/*
 * Base view model for customization screens. It holds the selected item and the filters, and
 * exposes ViewedItems as the filtered items reordered by the subclass's Resort. While the view is
 * open it registers one Lock with the object-interaction, character-menu and input handlers, and
 * it removes that same Lock and saves viewed cards when the view closes. The obtain flow sends
 * blocked attempts to context messages and everything else to StuffObtainigService. Selecting an
 * item or pattern records it as viewed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Services;
using Services.Tutorial;
using Ui.Base;
using Ui.ColorSelector;
using Ui.Mainscreen;
using Ui.Utils;
using Utils.Locker;
using Zenject;
using Lock = Utils.Locker.Lock;

namespace Ui.Customization
{
    public abstract class ACustomizationViewModel : AViewModel
    {
        public IItem SelectedItem { get; private set; }
        public NameContainsFilter NameContainsFilter { get; private set; }
        public ObtainedFilter ObtainedFilter { get; private set; }
        /// <summary>
        /// An item is shown only if every filter here accepts it. NameContainsFilter is always
        /// present, and ObtainedFilter is present only until the tutorial completes.
        /// </summary>
        private readonly List<AFilter> _filters;

        protected abstract void OnItemSelected();
        
        /// <summary>
        /// Both events start with empty handlers, so invoking them needs no null check.
        /// </summary>
        public event Action<IItem> OnRightPanelUpdated = a => { };
        public event Action CloseRequired = () => { };

        protected ACustomizationViewModel()
        {
            NameContainsFilter = new NameContainsFilter();
            ObtainedFilter = new ObtainedFilter();
            _filters = new List<AFilter>
            {
                NameContainsFilter,
            };
        }
        
        [Inject] protected CategoriesService CategoriesService;
        [Inject] public CategorySelectorButtonView.Factory categoryButtonFactory;
        [Inject] public SubCategorySelectorButtonView.Factory subcategoryButtonFactory; 
        [Inject] public ItemPatternButtonView.Pool ColorpatternButtonViewPool;
        [Inject] public ItemCard.Factory ItemViewFactory;
        [Inject] private ViewedCardsService _viewedCardsService;
        
        [Inject] private Input.ObjectsInteractionHandler _objectsInteractionHandler;
        [Inject] private Input.CharacterMenuViewCreator _characterMenuViewCreator;
        [Inject] private Input.InputHandlerComponent _inputHandlerComponent;
        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] protected MapObjectFocusComponent MapObjectFocusComponent;
        [Inject] protected TutorialService _tutorialService;
        [Inject] private Services.StuffObtainigService.StuffObtainigService _stuffObtainigService;

        public abstract CategoriesService.CategoryServiceInstance CategoryServiceInstance { get; }
        
        protected Lock Locker { get; private set; }
        
        /// <summary>
        /// One Lock instance is created per view model. OnBeforeViewClosed removes this exact
        /// instance, so Locker must not be replaced in between.
        /// </summary>
        protected override void OnPostInject()
        {
            base.OnPostInject();
            Locker = new Lock();
            _objectsInteractionHandler.Locker.AddLock(Locker);
            _characterMenuViewCreator.Locker.AddLock(Locker);
            _inputHandlerComponent.AddInputLocker(Locker);
            if (!_tutorialService.IsTutorialComplited)
            {
                // During the tutorial, only items that ObtainedFilter accepts are listed, and the
                // filter drops out when TutorialComplited is raised.
                _filters.Add(ObtainedFilter);
                _tutorialService.TutorialComplited += () => _filters.Remove(ObtainedFilter);
            }
        }

        protected override void OnBeforeViewClosed()
        {
            _viewedCardsService.Save();
            _objectsInteractionHandler.Locker.RemoveLock(Locker);
            _characterMenuViewCreator.Locker.RemoveLock(Locker);
            _inputHandlerComponent.RemoveInputLocker(Locker);
            // Releases the map focus in addition to the input locks.
            MapObjectFocusComponent.Unlock();
        }

        protected void InvokeCloseRequired()
        {
            CloseRequired();
        }

        /// <summary>
        /// Draws from ViewedItems, so the results are already filtered and resorted before being
        /// narrowed by subcategory.
        /// </summary>
        public IEnumerable<IItem> GetItems(string category, string subcategory)
        {
            return ViewedItems.Where(x => x.Subcategory == subcategory);
        }

        /// <summary>
        /// Null when nothing is selected. After the tutorial it gives every item sharing the
        /// selected id, and during it only those with a positive Obtained count.
        /// </summary>
        public IEnumerable<IItem> SelectedIdItems =>
            SelectedItem == null
                ? null
                : (_tutorialService.IsTutorialComplited
                    ? SelectedItem.AllItemsWithThisId
                    : SelectedItem.AllItemsWithThisId.Where(it => it.Obtained.Value > 0));

        /// <summary>
        /// Builds a new list on every access, running each filter over every item in AllItems.
        /// </summary>
        public IEnumerable<IItem> ViewedItems
        {
            get
            {
                var sortedList = new List<IItem>();

                foreach (var item in AllItems)
                {
                    if (_filters.All(filter => filter.Satisfies(item)))
                    {
                        sortedList.Add(item);
                    }
                }

                return Resort(sortedList);
            }
        }

        public abstract IEnumerable<IItem> AllItems { get; }
        protected abstract string CantObtainWarningKey { get; }

        protected abstract IEnumerable<IItem> Resort(IEnumerable<IItem> itemList);
        public abstract void Apply();
        public abstract void Cancel();
        public abstract bool SelectedItemApplied { get; }

        /// <summary>
        /// SelectedItem must be set, otherwise this throws. The NotObtainableReason check runs
        /// first, then the cap check. For example, with MaxCount 3 and an Obtained count of 3, the
        /// warning key is shown and nothing is requested.
        /// </summary>
        public void TryToObtain()
        {
            if (SelectedItem.NotObtainableReason != null)
            {
                _contextMessageManager.ShowNeutral(SelectedItem.NotObtainableReason);
                return;
            }

            if (SelectedItem.Obtained.Value == SelectedItem.Definition.MaxCount)
            {
                _contextMessageManager.ShowNeutral(CantObtainWarningKey);
                return;
            }
            
            _stuffObtainigService.GetItem(SelectedItem);
        }

        public void Refilter()
        {
        }

        public void OnItemSelected(IItem selectedItem)
        {
            SelectedItem = selectedItem;
            _viewedCardsService.Add(selectedItem);
        }

        /// <summary>
        /// Looks among the same-id items for one with the picked item's pattern and falls back to
        /// the first. During the tutorial an unobtained pick is excluded, so the first obtained
        /// variant is sent, and First throws if none is obtained. Listeners get the result through
        /// OnRightPanelUpdated before the subclass hook runs.
        /// </summary>
        public void OnPatternSelected(IItem item)
        {
            _viewedCardsService.Add(item);
            SelectedItem = item;
            
            var items =
                SelectedIdItems.FirstOrDefault(x => x.ColorPattern.Id == item.ColorPattern.Id) ??
                SelectedIdItems.First();
            
            OnRightPanelUpdated(items);
            OnItemSelected();
        }
    }
}
