/*
 * One notification card. When its view model is ready, it reads NotificationData from the view
 * options, sets button visibility, texts, color and sprites, and binds the view model to the
 * notification's guid so that a service-side hide can close it. It closes itself on a button
 * press, on a leftward swipe past a threshold, or when its lifetime runs out.
 */
namespace Services.Notifications {
	using System;
	using System.Collections;
	using Ui.Base;
	using Ui.Utils;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	[ViewDefinition(prefabPath: "Ui/Notifications/Notification",
	                id: "notification")]
	public class NotificationView : AView<NotificationViewModel>, IDragHandler, IBeginDragHandler, IEndDragHandler {
		[SerializeField] private Image _avatarBackgroundImage;
		[SerializeField] private Material _avatarMaterial;
		[SerializeField] private ContentSizeFitter _iconContentSizeFitter;
		[SerializeField] private UiTextLocalizerComponent _headerTextLocalizerComponent;
		[SerializeField] private Text _messageText;
		[SerializeField] private Image _backgroundImage;
		[SerializeField] private Image _titleImage;
		[SerializeField] private Image _buttonYesIconImage;
		[SerializeField] private Image _buttonYesBackgroundImage;
		[SerializeField] private Image _buttonNoIconImage;
		[SerializeField] private Image _buttonNoBackgroundImage;
		[SerializeField] private GameObject _yesButton;
		[SerializeField] private GameObject _noButton;
		[SerializeField] private LayoutElement _layoutElement;
		[SerializeField] private float _dragDelta;
		[SerializeField] private float _lifetime;
		private Vector3 _initialPosition;

		protected override void OnViewModelReady() {
			var notificationData = (NotificationData) ViewOptions;
			// The notification type decides which of the two buttons are visible; any unlisted
			// type throws.
			switch (notificationData.NotificationShowOptions.NotificationType) {
				case NotificationType.Basic:
					_yesButton.SetActive(false);
					_noButton.SetActive(false);
					break;
				case NotificationType.YesNo:
					_yesButton.SetActive(true);
					_noButton.SetActive(true);
					break;
				case NotificationType.No:
					_yesButton.SetActive(false);
					_noButton.SetActive(true);
					break;
				case NotificationType.Yes:
					_yesButton.SetActive(true);
					_noButton.SetActive(false);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			_headerTextLocalizerComponent.SetKey(notificationData.NotificationShowOptions.HeaderLocalizationKey);
			_messageText.text = notificationData.NotificationShowOptions.Message;
			_backgroundImage.color = notificationData.NotificationShowOptions.BackgroundColor;
			_titleImage.sprite = notificationData.NotificationShowOptions.TitleImageSprite;
			// This must run for the view model to match Hide requests and to report accept, reject
			// and close under this notification's guid.
			ViewModel.SetGuid(notificationData.Guid);
			ViewModel.CloseRequired += ViewModelOnCloseRequired;

			// A null sprite set keeps the sprites already on the button images.
			if (notificationData.NotificationShowOptions.YesButtonSpriteSet != null) {
				_buttonYesIconImage.sprite = notificationData.NotificationShowOptions.YesButtonSpriteSet.Icon;
				_buttonYesBackgroundImage.sprite = notificationData.NotificationShowOptions.YesButtonSpriteSet.Background;
			}

			if (notificationData.NotificationShowOptions.NoButtonSpriteSet != null) {
				_buttonNoIconImage.sprite = notificationData.NotificationShowOptions.NoButtonSpriteSet.Icon;
				_buttonNoBackgroundImage.sprite = notificationData.NotificationShowOptions.NoButtonSpriteSet.Background;
			}
			
			switch (notificationData.NotificationShowOptions.IconMode) {
				case NotificationShowOptions.IconModeEnum.Avatar:
					_avatarBackgroundImage.gameObject.SetActive(true);
					// Avatar mode shows the avatar backdrop and draws the title image with the
					// avatar material; only Icon mode lets the content size fitter resize it.
					_titleImage.material = _avatarMaterial;
					_iconContentSizeFitter.enabled = false;
					
					break;
				case NotificationShowOptions.IconModeEnum.Icon:
					_avatarBackgroundImage.gameObject.SetActive(false);
					_titleImage.material = null;
					_iconContentSizeFitter.enabled = true;
					break;
				case NotificationShowOptions.IconModeEnum.ImageTmp:
					_avatarBackgroundImage.gameObject.SetActive(false);
					_titleImage.material = null;
					_iconContentSizeFitter.enabled = false;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void ViewModelOnCloseRequired() {
			Close();
		}

		/// <summary>
		/// Detaches from the view model so that a later hide request does not call Close on a view
		/// that is already closing.
		/// </summary>
		protected sealed override void OnBeforeClose() {
			ViewModel.CloseRequired -= ViewModelOnCloseRequired;
		}

		public void OnAcceptButtonPressed() {
			// Accept is reported before Close is requested, so Accepted reaches listeners ahead of
			// anything that closing triggers.
			ViewModel.Accept();
			Close();
		}

		public void OnRejectButtonPressed() {
			ViewModel.Reject();
			Close();
		}

		public void OnBeginDrag(PointerEventData eventData) {
			// Leaving the layout lets the card move freely, and the start position is kept so the
			// card can snap back.
			_layoutElement.ignoreLayout = true;
			_initialPosition = transform.position;
		}

		public void OnDrag(PointerEventData eventData) {
			// Only horizontal pointer movement is applied; y and z stay fixed.
			transform.position = new Vector3(transform.position.x + eventData.delta.x, transform.position.y, transform.position.z);
		}

		public void OnEndDrag(PointerEventData eventData) {
			// Only a leftward swipe counts. For example, with a start x of 500 and a _dragDelta of
			// 120, the card closes when released below x 380.
			if (transform.position.x < _initialPosition.x - _dragDelta) {
				Close();
			}

			// Position and layout are restored whether or not the card closed.
			transform.position = _initialPosition;
			_layoutElement.ignoreLayout = false;
		}

		private void Start() {
			// Closes the card after _lifetime seconds, unless the object is destroyed or disabled
			// before then, which stops the coroutine.
			StartCoroutine(Hide());
		}

		private IEnumerator Hide() {
			yield return new WaitForSeconds(_lifetime);
			Close();
		}
	}
}
