/*
 * Drives one collapsible map bubble: an icon that widens with a tween to show a title and a
 * message, then shrinks back to the icon. Init must run once before anything else. It fills the
 * visuals from an IBubbleData, measures both widths, and then subscribes to IsOpened. After that,
 * each real change of IsOpened, whether from a click or set from outside, kills any running tween
 * and animates the RectTransform width toward the new state. Only when the tween completes are the
 * final background images and icon transparency applied.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.MetaMap.Bubble
{
    [RequireComponent(typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter), typeof(Button))]
    public class BubbleView : MonoBehaviour
    {
        [SerializeField] Image _iconImage;
        [SerializeField] LayoutElement _iconLayoutElement;
        [SerializeField] Image _iconBackgroundImage;
        [SerializeField] ContentSizeFitter _iconContentSizeFitter;
        [SerializeField] VerticalLayoutGroup _dataContainerVerticalLayoutGroup;
        [SerializeField] Ui.Utils.UiTextLocalizerComponent _titleTextLocalizerComponent;
        [SerializeField] Ui.Utils.UiTextLocalizerComponent _messageTextLocalizerComponent;
        [SerializeField] Mask _dataContainerMask;
        [SerializeField] Image _backgroundLeftImage;
        [SerializeField] Image _backgroundRightImage;
        [SerializeField] Image _labelClosedBackgroundImage;
        [SerializeField] Material _avatarMaskMaterialSmall;
        [SerializeField] Material _avatarMaskMaterialSmallTransparent;
        [SerializeField] AnimationCurve _closingAnimationCurve;
        [SerializeField] AnimationCurve _openingAnimationCurve;
        [SerializeField] float _leftSpacing;
        [SerializeField] float _rightSpacing;
        [SerializeField] float _spacing;
        
        /// <summary>
        /// Set in Init and read by Redraw and SetAvatarMaskTransparency, so neither can run before
        /// Init.
        /// </summary>
        public IBubbleData BubbleData { get; private set; }
        public global::Utils.ObservedValue<bool> IsOpened = new global::Utils.ObservedValue<bool>(false);
        
        /// <summary>
        /// Filled by Init from the Button that RequireComponent guarantees, and unsubscribed in
        /// OnDestroy.
        /// </summary>
        public Button _button;
        
        /// <summary>
        /// Full width when opened: the wider text plus the container padding, the icon and all
        /// three spacings.
        /// </summary>
        float _openedWidth;
        /// <summary>
        /// Width when closed: only the icon and the outer left and right spacings.
        /// </summary>
        float _closedWidth;

        /// <summary>
        /// The tween currently running, kept so a new state change can kill it before starting
        /// another.
        /// </summary>
        Sequence _sequence;
        /// <summary>
        /// Last state this view has animated to, compared in IsOpenedOnChanged so a repeated value
        /// is ignored.
        /// </summary>
        bool _isOpened;

        const float OpenedBubbleImagesTransparency = 1f;
        const float ClosedBubbleImagesTransparency = 0.8f;
        /// <summary>
        /// Added in Init to each text's measured preferredWidth before it is written to that text's
        /// LayoutElement.
        /// </summary>
        const float NonStandardResolutionTextWidthCalculationCorrection = 2f; // Не удалось выявить принцип по которому работает algorithm получения корректного значения preferredWidth Text для любого преддустмотренного разрешения

        public void Init(IBubbleData bubbleData)
        {
            // An empty sequence exists from the start, so the Kill calls in IsOpenedOnChanged and
            // OnDestroy always have a target after Init.
            _sequence = DOTween.Sequence();
            BubbleData = bubbleData;
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClick);
            // Must come before the measuring below, because the widths are read from the text and
            // keys that Redraw sets.
            Redraw();
            
            var titleText = _titleTextLocalizerComponent.gameObject.GetComponent<Text>();
            var messageText = _messageTextLocalizerComponent.gameObject.GetComponent<Text>();
            
            var titleTextElement = _titleTextLocalizerComponent.gameObject.GetComponent<LayoutElement>();
            titleTextElement.preferredWidth = titleText.preferredWidth + NonStandardResolutionTextWidthCalculationCorrection;
            var messageTextElement = _messageTextLocalizerComponent.gameObject.GetComponent<LayoutElement>();
            messageTextElement.preferredWidth = messageText.preferredWidth + NonStandardResolutionTextWidthCalculationCorrection;
            
            // The wider text decides the opened width. For example, title 120 and message 80, with
            // padding 10+10, icon 40 and spacings 5, 4 and 5, give 120+20+40+14 = 194 opened and
            // 40+5+5 = 50 closed.
            if (titleText.preferredWidth > messageText.preferredWidth)
            {
                _openedWidth = titleText.preferredWidth + _dataContainerVerticalLayoutGroup.padding.left + _dataContainerVerticalLayoutGroup.padding.right +
                               _iconLayoutElement.preferredWidth + _leftSpacing + _spacing + _rightSpacing;
            }
            else
            {
                _openedWidth = messageText.preferredWidth + _dataContainerVerticalLayoutGroup.padding.left + _dataContainerVerticalLayoutGroup.padding.right +
                               _iconLayoutElement.preferredWidth + _leftSpacing + _spacing + _rightSpacing;
            }

            _closedWidth = _iconLayoutElement.preferredWidth + _leftSpacing + _rightSpacing;
            
            // Moved under the Mask so that the text is clipped while the bubble's width shrinks.
            _dataContainerVerticalLayoutGroup.gameObject.transform.SetParent(_dataContainerMask.gameObject.transform);
            // Set before subscribing at the next step, so this initial value does not start an
            // animation.
            IsOpened.Value = false;
            SetAvatarMaskTransparency();
            CorrectBackground(IsOpened.Value);
            IsOpened.Changed += IsOpenedOnChanged;
            // Starts closed at once, with no tween.
            gameObject.GetComponent<RectTransform>().SetWidth(_closedWidth);
        }

        void IsOpenedOnChanged(bool isOpened)
        {
            // Ignores a value that equals the state already reached, so setting false on a closed
            // bubble does nothing.
            if (_isOpened == isOpened)
            {
                return;
            }
            
            _isOpened = isOpened;
            var rectTransform = gameObject.GetComponent<RectTransform>();
            var height = gameObject.GetComponent<RectTransform>().GetHeight();
            _sequence.Kill();
            _sequence = DOTween.Sequence();
            // Both side backgrounds are shown while the width animates. The lambdas below then
            // apply the real state once the tween finishes.
            CorrectBackground(true);
            if (!_isOpened)
            {
                _sequence.Join(
                    rectTransform.DOSizeDelta(new Vector2(_closedWidth, height), 0.2f).SetEase(_openingAnimationCurve).OnComplete(()=>
                    {
                        CorrectBackground(_isOpened);
                        SetAvatarMaskTransparency();
                    })
                );
            }
            else
            {
                _sequence.Join(
                    rectTransform.DOSizeDelta(new Vector2(_openedWidth, height), 0.3f).SetEase(_closingAnimationCurve).OnComplete(()=>
                    {
                        CorrectBackground(_isOpened);
                        SetAvatarMaskTransparency();
                    })
                );
            }
        }
        
        /// <summary>
        /// When opened, the left and right backgrounds are shown; when closed, only the
        /// closed-label background is shown.
        /// </summary>
        void CorrectBackground(bool isOpened)
        {
            _backgroundLeftImage.gameObject.SetActive(isOpened);
            _backgroundRightImage.gameObject.SetActive(isOpened);
            _labelClosedBackgroundImage.gameObject.SetActive(!isOpened);
        }

        void OnClick()
        {
            IsOpened.Value = !IsOpened.Value;
        }

        void Redraw()
        {
            _iconImage.sprite = BubbleData.Icon;
            _titleTextLocalizerComponent.SetKey(BubbleData.Title);
            _titleTextLocalizerComponent.GetComponent<Text>().color = BubbleData.ColorSet.TitleColor;
            // The message format objects are assigned before the key, ahead of SetKey.
            _messageTextLocalizerComponent.OutputObjects = BubbleData.MessageObjects;
            _messageTextLocalizerComponent.SetKey(BubbleData.Message);
            _messageTextLocalizerComponent.GetComponent<Text>().color = BubbleData.ColorSet.MessageColor;
            // A masked icon gets a background image and keeps its size from its LayoutElement
            // instead of the size fitter.
            _iconContentSizeFitter.enabled = !BubbleData.IsMasked;
            _iconBackgroundImage.enabled = BubbleData.IsMasked;
            var commonColor = BubbleData.ColorSet.BackgroundColor;
            _labelClosedBackgroundImage.color = _backgroundRightImage.color = _backgroundLeftImage.color = commonColor;
        }

        /// <summary>
        /// A masked icon swaps between opaque and transparent mask materials. An unmasked icon
        /// drops any material and uses alpha 0.8 when closed and 1 when opened.
        /// </summary>
        void SetAvatarMaskTransparency()
        {
            if (BubbleData.IsMasked)
            {
                _iconImage.material = _isOpened == false ? _avatarMaskMaterialSmallTransparent : _avatarMaskMaterialSmall;
            }
            else
            {
                _iconImage.material = null;
                _iconImage.SetAlpha(_isOpened == false ? ClosedBubbleImagesTransparency : OpenedBubbleImagesTransparency);
            }
            
            _labelClosedBackgroundImage.SetAlpha(_isOpened == false ? ClosedBubbleImagesTransparency : OpenedBubbleImagesTransparency);
        }

        /// <summary>
        /// Removes the click listener and kills any running tween so that its OnComplete cannot
        /// touch this object after it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            _button.onClick.RemoveListener(OnClick);
            if (_sequence != null)
            {
                _sequence.Kill();
                _sequence = null;
            }
        }
    }
}
