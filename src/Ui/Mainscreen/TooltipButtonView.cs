/*
 * Toggles a tooltip on click. The first click raises this canvas's sorting and shows the tooltip;
 * the second hides it, restores sorting and forwards the click to the parent's Button. The object
 * disables itself while the tutorial service reports the tutorial unfinished.
 */
using Services.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Ui.Mainscreen
{
    [RequireComponent(typeof(Canvas))]
    public class TooltipButtonView : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private GameObject _tooltip;

        private Button _redirectedButton;

        [Inject] private TutorialService _tutorialService;

        private void Awake()
        {
            _redirectedButton = transform.parent.GetComponent<Button>();
        }

        private void OnEnable()
        {
            if (!_tutorialService.IsTutorialComplited)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_tooltip.activeSelf)
            {
                _tooltip.SetActive(false);
                GetComponent<Canvas>().overrideSorting = false;
                // Unity's bool check is false for a missing or destroyed Button, so a parent
                // without one is skipped.
                if (_redirectedButton)
                {
                    _redirectedButton.onClick.Invoke();
                }
            }
            else
            {
                GetComponent<Canvas>().overrideSorting = true;
                _tooltip.SetActive(true);
            }
        }
    }
}
