/*
 * Helpers for a UI Text: setting alpha at once or tweening it with DOTween, and shortening text to
 * fit a width with a trailing ellipsis.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class TextExtension
{
    private const string THREE_DOTS = "...";

    /// <summary>
    /// Snaps alpha to startValue first so the tween always starts there, then returns the tween
    /// toward endValue.
    /// </summary>
    public static Tweener SetAlpha(this Text text,  float startValue, float endValue, float duration)
    {
        var color = text.color;
        color.a = startValue;
        text.color = color;
        return DOTween.ToAlpha(() => text.color, x => text.color = x, endValue, duration);
    }  
    
    public static void SetAlpha(this Text text, float value)
    {
        var color = text.color;
        color.a = value;
        text.color = color;
    }

    public static void TruncateText(this Text textElement, float textMaxWidth)
    {
        // Drops one character per pass. When the text first fits, its last three characters give
        // way to "...", and the loop goes on while that is still too wide.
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
    
    public static void TruncateText(this Text textElement)
    {
        float textMaxWidth = textElement.gameObject.transform.parent.gameObject.GetComponent<RectTransform>().GetWidth();
        TruncateText(textElement, textMaxWidth);
    }
}
