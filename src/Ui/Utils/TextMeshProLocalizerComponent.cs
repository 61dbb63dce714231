/*
 * Writes the text localizer's translated string into the TextMeshPro text component on the same
 * object.
 */
using TMPro;
using UnityEngine;

namespace Ui.Utils
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProLocalizerComponent : UiTextLocalizerComponent
    {
        protected override void SetTextComponent(string text)
        {
            GetComponent<TextMeshProUGUI>().text = text;
        }
    }
}
