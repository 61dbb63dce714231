/*
 * Turns clicks on the Button into ButtonPressedSignal fires that carry this element's Id, which
 * ButtonPressedExpectation checks against its button_id.
 */
using Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils.Attributes;
using Zenject;

namespace Ui.Base
{
    [Tag("UI")]
    [Tag("BUTTON")]
    [RequireComponent(typeof(Button))]
    public class UiElementButton : UiEelement
    {
        [Inject] private ButtonPressedSignal _buttonPressedSignal;

        private void Start()
        {
            // RequireComponent keeps this Button present on the object.
            var button = GetComponent<Button>();

            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            _buttonPressedSignal.Fire(Id);
        }
    }
}
