/*
 * Draws one lobby row and sends its two kinds of click to the view model. SetViewModel attaches
 * the join button to the view model's join handler and the row's own Button to OnClick, calls
 * UnsubcribeFromRedraw on the view model, subscribes Redraw and draws once. OnClick reports a
 * point half an icon width to the right of the icon's world position. OnDestroy detaches both
 * button listeners.
 */
using System;
using System.Collections.Generic;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.ChatMessage
{
    /// <summary>
    /// The required Button makes sure GetComponent&lt;Button&gt; in SetViewModel and OnDestroy
    /// finds a component.
    /// </summary>
    [RequireComponent(typeof(HorizontalLayoutGroup))]
    [RequireComponent(typeof(Button))]
    public class LobbyView : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;

        [SerializeField]
        private UiTextLocalizerComponent _typeTextLocalizerComponent;

        [SerializeField] private Text _requiredLevelText;

        [SerializeField]
        private Text _startDateText;

        [SerializeField] private Text _nameText;

        [SerializeField]
        private Text _capacityText;

        [SerializeField]
        private Image _strokeImage;
        
        [SerializeField]
       private Button _joinButton;

       /// <summary>
       /// Maps each lobby type to a stroke sprite; Redraw uses the first entry whose type matches
       /// the view model's.
       /// </summary>
       [SerializeField] private List<StrokeSprite> _lobbyTypesSprites;

        [Serializable]
        public class StrokeSprite
        {
            public LobbyType LobbyType;
            public Sprite Sprite;
        }
        
        public LobbyViewModel ViewModel;

        public void SetViewModel(LobbyViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }

            ViewModel = viewModel;
            _joinButton.onClick.AddListener(ViewModel.JoinLobbyButtonClicked);
            GetComponent<Button>().onClick.AddListener(OnClick);
            
            viewModel.UnsubcribeFromRedraw();
            ViewModel.NeedRedraw += Redraw;

            Redraw();
        }

        private void OnClick()
        {
            
            var position = _iconImage.gameObject.GetComponent<RectTransform>().position;
            // Position is the pivot's world point, so for an icon at x 100 with width 40 the
            // reported x is 120, which is the horizontal centre when the pivot sits on the left
            // edge.
            position.x += _iconImage.gameObject.GetComponent<RectTransform>().GetWidth() / 2;
            ViewModel.Click(position);
        }
        
        private void Redraw()
        {

            _iconImage.sprite = ViewModel.Icon;
            _typeTextLocalizerComponent.SetKey(ViewModel.TypeNameKey);
            _nameText.text = ViewModel.Name;
            _capacityText.text = ViewModel.CurrentCapacity + "/" + ViewModel.MaxCapacity;
            _strokeImage.sprite = _lobbyTypesSprites.Find(x => x.LobbyType == ViewModel.LobbyType).Sprite;
        }

        private void OnDestroy()
        {
            if (ViewModel != null)
            {
                // Removes the same view-model handler that SetViewModel added to the join button.
                _joinButton.onClick.RemoveListener(ViewModel.JoinLobbyButtonClicked);
                GetComponent<Button>().onClick.RemoveListener(OnClick);
            }
        }
    }
}
