/*
 * Moves this pointer object to whichever button the selector view reports as selected. Start finds
 * the ISelectorView on _selector, subscribes to its two events and places the pointer at the
 * current selection. Each selection change waits until the end of the frame before it reads the
 * target's position. The first one snaps the pointer into place, and later ones tween it with
 * DOTween. Instant-reposition requests snap at once. OnDestroy stops any pending coroutine or
 * tween and unsubscribes.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Ui.Utils.ASelector
{
	public class SelectorPointer : MonoBehaviour
	{
		[SerializeField]
		private GameObject _selector;
		[SerializeField]
		private Vector3 _pointerOffset;
		[SerializeField]
		private float _movementDuration;
		[SerializeField]
		private AnimationCurve _pointerMovementCurve;

		private ISelectorView _selectorView;
		private Coroutine _coroutine;
		private Tweener _moveTweener;

		/// <summary>
		/// Cleared only once the first deferred placement runs, so any selections made before then
		/// also snap instead of tweening.
		/// </summary>
		private bool _firstTime = true;

		private void Start()
		{
			_selectorView = _selector.GetComponent<ISelectorView>();

			if (_selectorView == null) {
				Debug.LogError("Failed to find selector");
				enabled = false;
				return;
			}

			_selectorView.ButtonSelected += SelectorViewOnButtonSelected;
			_selectorView.InstantPointerRepositionRequired += SelectorViewOnInstantPointerRepositionRequired;

			SelectorViewOnButtonSelected(_selectorView.SelectedButtonGameObject);
		}

		private void SelectorViewOnButtonSelected(GameObject target)
		{
			if (_firstTime) {
				StartCoroutine(FrameEndWatcher(() => {
					_firstTime = false;

					if (target == null) {
						return;
					}

					transform.position = target.transform.position + _pointerOffset;
				}));
			} else {
				// Unity cannot start a coroutine on an inactive object, so the move is skipped
				// while the pointer is hidden.
				if (!gameObject.activeInHierarchy) {
					return;
				}

				_coroutine = StartCoroutine(FrameEndWatcher(() => {
					if (target == null) {
						return;
					}

					_moveTweener = transform.DOMove(target.transform.position + _pointerOffset, _movementDuration)
						.SetEase(_pointerMovementCurve);
				}));
			}
		}

		private void SelectorViewOnInstantPointerRepositionRequired(GameObject target)
		{
			transform.position = target.transform.position + _pointerOffset;
		}

		/// <summary>
		/// Waiting for end of frame means the target's position is read after that frame's updates
		/// and layout have run.
		/// </summary>
		private IEnumerator FrameEndWatcher(Action action)
		{
			yield return new WaitForEndOfFrame();
			action();
			_coroutine = null;
		}

		private void OnDestroy()
		{
			if (_coroutine != null) {
				StopCoroutine(_coroutine);
			}

			if (_moveTweener != null) {
				_moveTweener.Kill();
			}

			if (_selectorView == null) {
				return;
			}

			_selectorView.ButtonSelected -= SelectorViewOnButtonSelected;
			_selectorView.InstantPointerRepositionRequired -= SelectorViewOnInstantPointerRepositionRequired;
		}
	}
}
