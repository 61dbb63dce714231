/*
 * Supplies the TextMeshPro text for the LocalizedDocumentsDynamicSetter base. It stores this
 * object's TextMeshProUGUI as TextComponent and writes the given text through TextComponent's
 * TextMeshProUGUI.
 */
using TMPro;
using UnityEngine;

namespace Ui.Utils
{
    [RequireComponent(typeof(MonoBehaviour))]
    public class TextMeshProLocalizedDocumentsDynamicSetter : LocalizedDocumentsDynamicSetter
    {
        protected override void GetTextComponent()
        {
            TextComponent = GetComponent<TextMeshProUGUI>();
        }

        protected override void SetTextComponent(string text)
        {
            TextComponent.gameObject.GetComponent<TextMeshProUGUI>().text = text;
        }
    }
}
