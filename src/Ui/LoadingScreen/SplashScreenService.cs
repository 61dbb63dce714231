/*
 * Turns show, hide and progress requests into events for a splash view to handle; the overloads
 * without a background flag pass true. Each event starts with an empty handler, so raising it with
 * no subscriber does not throw.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ui.Utils;
using Utils;
using Utils.Monitoring;

namespace Ui.LoadingScreen
{
	public class SplashScreenService : ISplashScreenService
	{
		public event Action Hide = delegate { };

		public event Action<bool> Show = delegate {  };

		public event Action<AProcessMonitor, bool> ShowProgress = delegate { };

		public void ShowSplash(bool background)
		{
			Show(background);
		}

		public void ShowSplash()
		{
			Show(true);
		}
		
		public void HideSplash()
		{
			Hide();
		}

		public void ShowSplash(AProcessMonitor monitor, bool background)
		{
			ShowProgress(monitor, background);
		}

		public void ShowSplash(AProcessMonitor monitor)
		{
			ShowProgress(monitor, true);
		}
	}
}
