/*
 * Shows or hides the loading splash when its view model raises Show, and uses the view model's
 * flags to choose between progress bar and spinner and between two background objects. While the
 * splash is shown with tips, a coroutine swaps in a random tip key every three seconds. Progress
 * updates are eased onto the bar by a DOTween tween. Subscriptions made in Start are removed in
 * OnDestroy.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Ui.LoadingScreen;
using Ui.Utils;
using UnityEngine.UI;
using Zenject;

namespace Ui.LoadingScreen
{
	public class SplashScreenView : MonoBehaviour
	{
		private const float TIP_DISPLAYING_DURATION = 3f;

		[SerializeField]
		private GameObject _spinner;

		[SerializeField]
		private ProgressBar _progressBar;

		[SerializeField]
		private UiTextLocalizerComponent _adviceTextLocalizerComponent;

		[SerializeField]
		private GameObject _backgroundObject;

		[SerializeField]
		private RectTransform _backgroundRect;

		private SplashScreenViewModel _splashScreenViewModel;
		private Sequence _sequence;
		private Coroutine _tipsCoroutine;

		[Inject]
		private void Construct(SplashScreenViewModel splashScreenViewModel)
		{
			_splashScreenViewModel = splashScreenViewModel;
		}

		private void Start()
		{
			_splashScreenViewModel.Show += SplashScreenViewModelOnShow;
			_splashScreenViewModel.ProgressChanged += OnProgressChanged;
		}

		private void SplashScreenViewModelOnShow(bool active)
		{
			_backgroundObject.SetActive(!_splashScreenViewModel.Background);
			_backgroundRect.gameObject.SetActive(_splashScreenViewModel.Background);
			_progressBar.Value = 0;
			_progressBar.gameObject.SetActive(_splashScreenViewModel.ProgressBar);
			_spinner.gameObject.SetActive(!_splashScreenViewModel.ProgressBar);
			_adviceTextLocalizerComponent.gameObject.SetActive(_splashScreenViewModel.ShowTips);
			// The object is activated before the tip coroutine starts, because Unity cannot start
			// a coroutine on an inactive GameObject.
			gameObject.SetActive(active);

			if (active && _splashScreenViewModel.ShowTips)
			{
				_tipsCoroutine = StartCoroutine(ShowRandomTip());
			}
			else if (_tipsCoroutine != null)
			{
				StopCoroutine(_tipsCoroutine);
				_tipsCoroutine = null;
			}

			if (!active)
			{
				_progressBar.gameObject.SetActive(false);
				_backgroundObject.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			_splashScreenViewModel.Show -= SplashScreenViewModelOnShow;
			_splashScreenViewModel.ProgressChanged -= OnProgressChanged;
		}

		/// <summary>
		/// Kills the running tween first so that only one tween writes _progressBar.Value; the new
		/// one eases from the current value to progress over half a second.
		/// </summary>
		private void OnProgressChanged(float progress)
		{
			_sequence.Kill();
			_sequence = DOTween.Sequence()
				.Append(DOTween.To(() => _progressBar.Value, x => _progressBar.Value = x, progress, 0.5f)
					.SetEase(Ease.OutCubic));
		}

		/// <summary>
		/// Never ends by itself: it runs until SplashScreenViewModelOnShow stops it or the
		/// GameObject is deactivated, which stops its coroutines.
		/// </summary>
		private IEnumerator ShowRandomTip()
		{
			while (true)
			{
				string randomTipKey = _splashScreenViewModel.GetRandomTipKey();
				_adviceTextLocalizerComponent.SetKey(randomTipKey);
				yield return new WaitForSeconds(TIP_DISPLAYING_DURATION);
			}
		}
	}
}
