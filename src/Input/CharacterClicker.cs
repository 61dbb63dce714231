/*
 * Opens the action menu for this object's injected character view model when its collider is
 * clicked, unless map input is locked. Scroll events go on to the map input handler so zooming
 * still works over characters. Destroying the object closes any open map-object menu.
 */
using Map.Objects.Characters;
using Ui;
using Ui.ActionMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Input
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class CharacterClicker : MonoBehaviour, IPointerClickHandler, IScrollHandler
	{
		[Inject]
		private ACharacterViewModel _targetedPlayerCharacterViewModel;
		
		[Inject]
		private UiManager _uiManager;

		[Inject]
		private InputHandlerComponent _inputHandlerComponent;
		
		[Inject]
		private CharacterMenuViewCreator _characterMenuViewCreator;

		public void OnPointerClick(PointerEventData eventData)
		{
			if(_inputHandlerComponent.IsLocked)
				return;

			var coll = GetComponent<BoxCollider2D>();
			// The menu offset is a fifth of the collider height, then scaled by the constant below
			// on x and y only. A height of 1.5 gives 0.3, which becomes about 20.
			var buttonOffset = new Vector3(0, coll.size.y / 5, 0);

			var options = new ActionMenuViewOptions(_targetedPlayerCharacterViewModel, Vector3.Scale(buttonOffset, new Vector3(66.66667f, 66.66667f, 1f)));
			_characterMenuViewCreator.Create(options);
		}

		public void OnScroll(PointerEventData eventData)
		{
			_inputHandlerComponent.OnScroll(eventData);
		}

		private void OnDestroy()
		{
			_uiManager.CloseMapObjectMenu();
		}
	}
}
