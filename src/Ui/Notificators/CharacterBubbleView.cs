/*
 * Shows a chat message bubble that hides itself after _showTime seconds and can be swiped away
 * sideways. ShowMessage fills in the name and text, cuts long messages, activates the object and
 * restarts the hide timer. During a drag the bubble leaves the layout and follows the pointer on x
 * only. Moving more than _dragDelta screen pixels from the start hides it. When the drag ends it
 * snaps back and rejoins the layout, and the bubble starts out hidden.
 */
using System;
using System.Collections;
using Assets.Scripts.Ui;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ui.Notificators
{
	[RequireComponent( typeof( VerticalLayoutGroup ) )]
	[RequireComponent( typeof( LongPressEventTrigger ) )]
	public class CharacterBubbleView : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private Text _messageText;
		[SerializeField]
		private LayoutElement _layoutElement;

		[SerializeField]
		private float _dragDelta;
		[SerializeField]
		private float _showTime;
		[SerializeField]
		private int _maxMessageLength;

		private Coroutine _executeAfterTimeCoroutine;
		private Vector3 _initialScreenPosition;
		private Vector3 _offset;

		public LongPressEventTrigger LongPressEventTrigger
		{
			get { return gameObject.GetComponent<LongPressEventTrigger>(); }
		}

		private Vector3 CurrentScreenPosition
		{
			get { return Camera.main.WorldToScreenPoint( gameObject.transform.position ); }
		}

		public void ShowMessage( string name, string message )
		{
			gameObject.GetComponent<RectTransform>().position = Vector3.zero;
			// Rejoins the layout in case a drag left it excluded.
			_layoutElement.ignoreLayout = false;

			_nameText.text = name;
			// With _maxMessageLength 10, a 14-character message becomes its first 10 characters
			// plus "...", which is 13 in total.
			_messageText.text = message.Length > _maxMessageLength
				? string.Format( "{0}...", message.Substring( 0, _maxMessageLength ) )
				: message;

			Show();

			// Restarting the timer gives each new message the full _showTime.
			if ( _executeAfterTimeCoroutine != null ) StopCoroutine( _executeAfterTimeCoroutine );
			_executeAfterTimeCoroutine = StartCoroutine( ExecuteAfterDelay( _showTime ) );
		}

		public void OnBeginDrag( PointerEventData eventData )
		{
			_layoutElement.ignoreLayout = true;
			_initialScreenPosition = Camera.main.WorldToScreenPoint( gameObject.transform.position );

			// _offset keeps the grab point under the pointer, and the z from the start screen
			// position keeps the same depth.
			_offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint( new Vector3( UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, _initialScreenPosition.z ) );
		}

		public void OnDrag( PointerEventData eventData )
		{
			Vector3 currentScreenSpace = new Vector3( UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, _initialScreenPosition.z );
			Vector3 currentPosition = Camera.main.ScreenToWorldPoint( currentScreenSpace ) + _offset;

			// Only x follows the pointer; y and z stay put.
			transform.position = new Vector3( currentPosition.x, transform.position.y, transform.position.z );

			// Hides as soon as the horizontal screen distance from the drag start exceeds
			// _dragDelta.
			if ( _dragDelta< Math.Abs( CurrentScreenPosition.x - _initialScreenPosition.x ) )
			{
				Hide();
			}


		}

		public void OnEndDrag( PointerEventData eventData )
		{
			if ( _dragDelta < Math.Abs( CurrentScreenPosition.x - _initialScreenPosition.x ) )
			{
				Hide();
			}

			// Snaps back to the drag start position whether or not the bubble was hidden.
			gameObject.transform.position = Camera.main.ScreenToWorldPoint( _initialScreenPosition );
			_layoutElement.ignoreLayout = false;
		}

		private void Start()
		{
			Hide();
		}

		private void Show()
		{
			gameObject.SetActive( true );
		}

		public void Hide()
		{
			// Cancels any pending timed hide so it cannot fire later.
			if ( _executeAfterTimeCoroutine != null ) StopCoroutine( _executeAfterTimeCoroutine );
			gameObject.SetActive( false );
		}

		private IEnumerator ExecuteAfterDelay( float delay )
		{
			yield return new WaitForSeconds( delay );
			Hide();
		}
	}
}
