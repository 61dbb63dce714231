/*
 * Binds one message view model to a row of UI. SetViewModel moves the MessageChanged subscription
 * to the new model, rewires the button to report this row's position, and redraws. Later text
 * changes, such as a translation, redraw through the event, and OnDestroy drops the subscription
 * so a destroyed row is not redrawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.ChatMessage
{
    /// <summary>
    /// One message in the chat: sender, text, time and avatar; a tap opens its menu.
    /// </summary>
    public class ChatMessageView : MonoBehaviour
    {
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _messageText;
        [SerializeField] private Text _timeText;
        [SerializeField] private Image _avatarImage;
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _highlight;

        public ChatMessageViewModel ViewModel { get; private set; }

        public bool Highlighted
        {
            get { return _highlight.activeSelf; }
            set { _highlight.SetActive(value); }
        }

        public void SetViewModel(ChatMessageViewModel viewModel)
        {
            if (ViewModel != null)
            {
                ViewModel.MessageChanged -= Redraw;
            }

            ViewModel = viewModel;
            ViewModel.MessageChanged += Redraw;
            // Earlier listeners are cleared so a reused row never reports a click to a model it no
            // longer shows.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => ViewModel.Click(transform.position));
            Redraw();
        }

        private void Redraw()
        {
            _nameText.text = ViewModel.Name;
            _messageText.text = ViewModel.Message;
            // Shows 24-hour time only, e.g. 14:05; the date is not shown.
            _timeText.text = ViewModel.SendedDate.ToString("HH:mm");
            _avatarImage.sprite = ViewModel.Avatar;
        }

        private void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.MessageChanged -= Redraw;
            }
        }
    }
}
