/*
 * Shows a ProgressBarInfoView's values as text and fill once each time it is enabled, not while it
 * stays visible; e.g. 3 of 5 gives "3/5" and fill 0.6.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Mainscreen
{
    public class TooltipProgressbar : MonoBehaviour
    {
        [SerializeField] private ProgressBarInfoView _progressBarInfo;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _progressBar;

        private void OnEnable()
        {
            _text.text = $"{_progressBarInfo.CurentValue}/{_progressBarInfo.MaxValue}";
            _progressBar.fillAmount = (float)_progressBarInfo.CurentValue / _progressBarInfo.MaxValue;
        }
    }
}
