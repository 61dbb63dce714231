/*
 * Extension methods for changing a UI Image's alpha, either at once or as a DOTween tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtension
{
    public static Tweener SetAlpha(this Image image, float startValue, float endValue, float duration)
    {
        // Color is a struct, so the alpha is changed on a copy that is then assigned back.
        var color = image.color;
        color.a = startValue;
        image.color = color;
        
        // The start alpha is applied at once. The tween then moves only alpha to endValue over
        // duration, reading and writing image.color each step.
        var returnVar = DOTween.ToAlpha(() => image.color, x => image.color = x, endValue, duration);
        return returnVar;
    }
    
    public static void SetAlpha(this Image image, float value)
    {
        var color = image.color;
        color.a = value;
        image.color = color;
    }
}
