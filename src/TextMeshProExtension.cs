/*
 * The same fit-to-width truncation as TextExtension, for TextMeshPro text, plus styling of a word
 * through a style tag. The parameterless overload measures against the parent RectTransform's
 * width.
 */
using TMPro;
using UnityEngine;

public static class TextMeshProExtension
{
    private const string THREE_DOTS = "...";

    public static void SetStyle(this TextMeshProUGUI textMeshProElement, string word, string styleName)
    {
        // string.Replace is case-sensitive and replaces every occurrence, so each match of word is
        // wrapped, including matches inside longer words.
        var styledWord = $"<style={styleName}>{word}</style>";
        var fullStyledText = textMeshProElement.text.Replace(word, styledWord);
        textMeshProElement.text = fullStyledText;
    }
    public static void TruncateText(this TextMeshProUGUI textElement, float textMaxWidth)
    {
        while (textElement.preferredWidth > textMaxWidth)
        {
            textElement.text = StringExtension.Truncate(textElement.text, textElement.text.Length - 1);
            if (textElement.preferredWidth <= textMaxWidth)
            {
                textElement.text = StringExtension.Truncate(textElement.text, textElement.text.Length - THREE_DOTS.Length);
                textElement.text = textElement.text + THREE_DOTS;
            }
        }
    }
    
    public static void TruncateText(this TextMeshProUGUI textElement)
    {
        float textMaxWidth = textElement.gameObject.transform.parent.gameObject.GetComponent<RectTransform>().GetWidth();
        TruncateText(textElement, textMaxWidth);
    }
}
