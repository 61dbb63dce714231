/*
 * A tooltip that, while enabled, shows a click blocker that hides it. Disabling it hides the
 * blocker and resets the tooltip button canvas's sorting. Its open button hides it and forwards
 * the click to the parent's Button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Mainscreen
{
    public class TooltipView : MonoBehaviour
    {
        [SerializeField] private Button _openButton;
        [SerializeField] private Canvas _tooltipButtonCanvas;
        [SerializeField] private TooltipModalBlocker _blocker;
       
        private Button _redirectedButton;

        private void Awake()
        {
            _openButton.onClick.AddListener(Redirect);
            _redirectedButton = transform.parent.GetComponent<Button>();
        }

        private void Start()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        private void OnEnable()
        {
            // Listeners are replaced rather than added, so re-enabling never stacks hide handlers.
            _blocker.Clicked.RemoveAllListeners();
            _blocker.Clicked.AddListener(() => gameObject.SetActive(false));
            _blocker.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            _blocker.gameObject.SetActive(false);
            _tooltipButtonCanvas.overrideSorting = false;
        }

        public void Redirect()
        {
            // Hiding first runs OnDisable, so the blocker and sorting are reset before the
            // parent's click runs.
            gameObject.SetActive(false);
            if (_redirectedButton)
            {
                _redirectedButton.onClick.Invoke();
            }
        }
    }
}
