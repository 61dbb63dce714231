/*
 * Writes the text localizer's translated string into the legacy UnityEngine.UI Text on the same
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Utils
{
    [RequireComponent(typeof(Text))]
    public class UnityTextLocalizerComponent : UiTextLocalizerComponent
    {
        protected override void SetTextComponent(string text)
        {
            GetComponent<Text>().text = text;
        }
    }
}
