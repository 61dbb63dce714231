/*
 * Builds a caption and a vertical column of buttons from the options given when the menu opens,
 * and closes when the view model asks, which it does after any button click. After the first frame
 * the menu moves itself above the arrow. If its bottom then falls below the container's, it shifts
 * up to fit while keeping the arrow where it was.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Ui.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Menu
{
    [RequireComponent(typeof(HorizontalLayoutGroup))]
    [ViewDefinition("Ui/Menu/ListMenu", "chat_menu")]
    public class ListMenuView : AView<ListMenuViewModel>
    {
        [SerializeField] public Text _captionText;
        [SerializeField] public Image _arrowImage;
        [SerializeField] VerticalLayoutGroup _buttonsContainer;

        [SerializeField] MenuButtonView _menuButtonViewPrefab;

        private List<MenuButtonView> _buttons;

        protected override void OnViewModelReady()
        {
            ViewModel.SetViewOptions((ListMenuViewOptions)ViewOptions);
            _buttons = new List<MenuButtonView>();
            ViewModel.ClosingRequired += Close;

            Redraw();
        }

        void InstantiateButton(ListMenuViewOptions.ButtonParameters buttonParameters)
        {
            // Created through the view's Container. The click handler looks up this exact
            // parameters object in the view model's list; ButtonParameters does not override
            // equality, so the match is by reference.
            var button = Container.InstantiatePrefabForComponent<MenuButtonView>(_menuButtonViewPrefab);
            button.Color = buttonParameters.Color;
            button.Text = buttonParameters.LocalizationKey;
            button.Clicked += view =>
            {
                ViewModel.Click(ViewModel.ButtonsParameters.ToList().IndexOf(buttonParameters));
            };
            button.gameObject.transform.SetParent(_buttonsContainer.gameObject.transform);

            var rTransform = button.gameObject.GetComponent<RectTransform>();
            // SetParent keeps world scale by default, which can change localScale, so it is reset.
            rTransform.localScale = Vector3.one;
        }

        private void Redraw()
        {
            _captionText.text = ViewModel.CaptionText;

            foreach (var button in _buttons)
                button.UnsubscribeFromClicks();

            _buttonsContainer.gameObject.transform.ClearChildren();
            _buttons.Clear();

            foreach (var buttonParameters in ViewModel.ButtonsParameters)
            {
                InstantiateButton(buttonParameters);
            }
        }

        private void Awake()
        {
            StartCoroutine(PositionCorrection());
        }

        private IEnumerator PositionCorrection()
        {
            // Waits for the end of frame so layout has set the rect sizes read below.
            yield return new WaitForEndOfFrame();

            var scaleFactor = this.gameObject.GetComponentInParent<Canvas>().scaleFactor;
            var position = gameObject.GetComponent<RectTransform>().position;
            var arrowImageOffset = _arrowImage.gameObject.GetComponent<RectTransform>().GetHeight() / 2;
            var topOffset = -_arrowImage.gameObject.GetComponent<RectTransform>().anchoredPosition.y;

            // Example: scaleFactor 2, arrow GetHeight 20 and anchored y -10 move the menu up (10 +
            // 10) * 2 = 40.
            position.y += (topOffset + arrowImageOffset) * scaleFactor;
            gameObject.GetComponent<RectTransform>().position = position;

            // Treats the rect's position as its top edge. E.g. y 100 with height 80 at scale 2
            // puts the bottom at -60, and a container bottom at -30 gives a correction of 30
            // upward.
            var botPosition = gameObject.GetComponent<RectTransform>().position.y - gameObject.GetComponent<RectTransform>().GetHeight() * scaleFactor;
            var chatViewPortBotYBorder = ViewModel.ContainerRectTransform.position.y - ViewModel.ContainerRectTransform.GetHeight() * scaleFactor;
            var bordersYCorrection = chatViewPortBotYBorder - botPosition;

            if (bordersYCorrection > 0.0f)
            {
                position = gameObject.GetComponent<RectTransform>().position;
                position.y += bordersYCorrection;
                gameObject.GetComponent<RectTransform>().position = position;
                position = _arrowImage.gameObject.GetComponent<RectTransform>().position;
                // The arrow moves down by the same amount so it stays at its world position.
                position.y -= bordersYCorrection;
                _arrowImage.gameObject.GetComponent<RectTransform>().position = position;
            }
        }

        protected override void OnBeforeClose()
        {
            ViewModel.ClosingRequired -= Close;
        }
    }
}
