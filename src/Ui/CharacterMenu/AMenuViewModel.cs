/*
 * Paged, nested menu model kept as a stack of MenuState levels. SetViewOptions takes the
 * subclass's first-level data and pushes it as the root, and later InitDrawButtons calls push
 * deeper levels. GoNext pages through the top level and GoUp pops back to the level below. Each
 * draw builds one page, adds the shared back, next and dummy buttons as needed, and raises
 * RedrawButtons for the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Ui.CharacterMenu.Strategy;
using Ui.ActionMenu;
using Ui.Base;

namespace Ui.CharacterMenu
{
    public abstract class AMenuViewModel : AViewModel
    {
        /// <summary>
        /// Number of slots on one page, navigation buttons included.
        /// </summary>
        private const int MAX_BUTTONS_COUNT = 7;

        private readonly Stack<MenuState> _menuStates = new Stack<MenuState>();

        protected abstract List<MenuButtonViewModel> GetFirstLevelData(IViewOptions viewOptions);

        private readonly List<MenuButtonViewModel> _commonButtons = new List<MenuButtonViewModel>();

        private MenuButtonViewModel _upButton;
        private MenuButtonViewModel _nextButton;
        private MenuButtonViewModel _dummyButton;

        /// <summary>
        /// The back, next and dummy buttons are built once, and the same instances appear on every
        /// level and page. The dummy has no actions and a false DummyStrategy.
        /// </summary>
        protected AMenuViewModel()
        {
            _upButton = new MenuButtonViewModel("interactions_playercharacter_button_back", "icon_back", GoUp);
            _commonButtons.Add(_upButton);

            _nextButton = new MenuButtonViewModel("interactions_playercharacter_button_next_page", "icon_next_page", GoNext);
            _commonButtons.Add(_nextButton);

            _dummyButton = new MenuButtonViewModel(String.Empty, string.Empty, null, null, new DummyStrategy<bool>(false));
            _commonButtons.Add(_dummyButton);
        }

        public abstract bool ShowDummyButtons { get; }

        /// <summary>
        /// Both events start with empty handlers, so raising them with no subscriber does not
        /// throw.
        /// </summary>
        public event Action<IEnumerable<MenuButtonViewModel>> RedrawButtons = buttons => { };

        public event Action Close = () => { };

        /// <summary>
        /// Both properties read the top of the stack, so they throw InvalidOperationException
        /// before the first level is pushed.
        /// </summary>
        public int CurrentPage
        {
            get { return _menuStates.Peek().Page; }
        }
        
        public int TotalPages
        {
            get { return _menuStates.Peek().PagesConfiguration.PagesCount; }
        }

        public void SetViewOptions(IViewOptions viewOptions)
        {
            var buttonsData = GetFirstLevelData(viewOptions);

            InitDrawButtons(buttonsData);
        }

        protected void InitDrawButtons(List<MenuButtonViewModel> buttonsData)
        {
            // A level is the root only when the stack is empty, so only the first level pushed has
            // no back button.
            var currentState = new MenuState(buttonsData, GetPageConfiguration(buttonsData.Count, !_menuStates.Any()));

            _menuStates.Push(currentState);

            DrawButtons(currentState);
        }

        protected Action AppendClose(Action action)
        {
            return () =>
            {
                action();
                Close();
            };
        }

        /// <summary>
        /// Starts from 7 slots, reserves one for back on non-root levels, and reserves one for next
        /// when the data overflow the remaining slots. A root with 10 buttons gets 6 per page and 2
        /// pages. A non-root level with 7 buttons gets 5 per page and 2 pages. Zero buttons give 0
        /// pages.
        /// </summary>
        private static MenuState.PagesConfigurationData GetPageConfiguration(int buttonsCount, bool isRoot)
        {
            var itemsPerPage = MAX_BUTTONS_COUNT;

            var buttonsCorrection = 0;
            if (!isRoot)
            {
                buttonsCorrection++;
            }

            if (buttonsCount > itemsPerPage - buttonsCorrection)
            {
                buttonsCorrection++;
            }

            itemsPerPage -= buttonsCorrection;

            var pagesCount = (int) Math.Ceiling(buttonsCount / (float) (itemsPerPage));
            
            return new MenuState.PagesConfigurationData(pagesCount, itemsPerPage, isRoot);
        }

        private void DrawButtons(MenuState menuState)
        {
            var pageButtons = new List<MenuButtonViewModel>();
            
            // Takes the current page's slice; with 6 per page, page 1 holds items 6 to 11, or up
            // to the end of the data.
            for (var i = 0; i < menuState.PagesConfiguration.ItemsPerPage && i + menuState.PagesConfiguration.ItemsPerPage * menuState.Page < menuState.Data.Count; i++)
            {
                pageButtons.Add(menuState.Data[i + menuState.PagesConfiguration.ItemsPerPage * menuState.Page]);
            }

            if (ShowDummyButtons)
            {
                for (var i = pageButtons.Count; i < menuState.PagesConfiguration.ItemsPerPage; i++)
                {
                    pageButtons.Add(_dummyButton);
                }
            }

            if (!menuState.PagesConfiguration.IsRoot)
            {
                pageButtons.Insert(0, _upButton);
            }

            // Next is added on every page of a multi-page level, including the last page.
            if (menuState.Data.Count > menuState.PagesConfiguration.ItemsPerPage)
            {
                pageButtons.Add(_nextButton);
            }

            RedrawButtons(pageButtons);
        }

        private void GoNext()
        {
            var lastState = _menuStates.Peek();

            lastState.SwitchToNextPage();

            DrawButtons(lastState);
        }

        /// <summary>
        /// Drops the current level and redraws the level below from its stored MenuState; only
        /// non-root levels show the back button that calls this.
        /// </summary>
        private void GoUp()
        {
            _menuStates.Pop();

            var currentState = _menuStates.Peek();

            DrawButtons(currentState);
        }
    }
}
