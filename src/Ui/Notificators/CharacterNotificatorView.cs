/*
 * Connects a character notificator view model to its indicator image and speech bubble. After
 * injection it mirrors the model's Show value onto the image and forwards the model's bubble show
 * and hide requests to the bubble view. Start adds a long-press listener that hides the bubble and
 * asks the model to open chat. OnDestroy removes every subscription, then calls the model's
 * OnDestroy so the model drops its own chat and signal subscriptions.
 */
using Assets.Scripts.Ui;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Notificators
{
	public class CharacterNotificatorView : MonoBehaviour
	{
		[SerializeField] private Image _image;
		[SerializeField] private CharacterBubbleView _characterBubbleView;

		[Inject]
		private ACharacterNotificatorViewModel _characterNotificatorViewModel;

		[Inject]
		private void OnPostInject()
		{
			_characterNotificatorViewModel.Show.Changed += ShowOnChanged;
			_characterNotificatorViewModel.ShowBubbleRequired += CharacterNotificatorViewModelOnShowBubbleRequired;
			_characterNotificatorViewModel.HideBubbleRequired += CharacterNotificatorViewModelOnHideBubbleRequired;
			// Sets the image from the current value at subscription time.
			_image.gameObject.SetActive( _characterNotificatorViewModel.Show.Value );
		}

		void OnDestroy()
		{
			_characterBubbleView.LongPressEventTrigger.OnLongPress.RemoveListener(CharacterBubbleViewOnLongPressEventTrigger);

			_characterNotificatorViewModel.Show.Changed -= ShowOnChanged;
			_characterNotificatorViewModel.ShowBubbleRequired -= CharacterNotificatorViewModelOnShowBubbleRequired;
			_characterNotificatorViewModel.HideBubbleRequired -= CharacterNotificatorViewModelOnHideBubbleRequired;
			// Must come last so the model releases its chat and signal subscriptions along with
			// this view.
			_characterNotificatorViewModel.OnDestroy();

		}
		void Start()
		{
			_characterBubbleView.LongPressEventTrigger.OnLongPress.AddListener( CharacterBubbleViewOnLongPressEventTrigger );
		}

	    private void CharacterBubbleViewOnLongPressEventTrigger()
	    {
	        // Hides the bubble before the chat window opens.
	        _characterBubbleView.Hide();
			_characterNotificatorViewModel.LongPressEventTrigger();
	    }

		private void ShowOnChanged( bool value )
		{
			_image.gameObject.SetActive( value );
		}

		private void CharacterNotificatorViewModelOnShowBubbleRequired( string title, string message )
		{
			_characterBubbleView.ShowMessage( title, message );
		}

		private void CharacterNotificatorViewModelOnHideBubbleRequired()
		{
			_characterBubbleView.Hide();
		}
	}
}
