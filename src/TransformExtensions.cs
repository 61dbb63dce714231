using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Detaching the children right away takes them out of the hierarchy now; Destroy only takes
    /// effect at the end of the frame.
    /// </summary>
    public static void ClearChildren(this Transform transform)
    {
        foreach (Transform child in transform.GetChildren())
        {
            Object.Destroy(child.gameObject);
        }

        transform.DetachChildren();
    }
    
    public static List<Transform> GetChildren(this Transform transform)
    {
        return (transform.Cast<Transform>().ToList());
    } 
    
    public static void DeleteExcessChildren(this Transform transform, int maxAllowedChildrenCount)
    {
        var children = transform.GetChildren();
        var childrenForTrash = new List<Transform>();
        // The loop starts at maxAllowedChildrenCount, so maxAllowedChildrenCount
        // children are kept. A limit of 3 keeps indices 0, 1 and 2.
        for (int i = maxAllowedChildrenCount; i < children.Count; i++)
        {
            childrenForTrash.Add(children[i]);
        }

        foreach (var child in childrenForTrash)
        {
            Object.Destroy(child.gameObject);
        }
    }

    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }

    /// <summary>
    /// Sets the width the rect shows, whatever its anchors.
    /// </summary>
    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    /// <summary>
    /// Puts the pivot and both anchors at the same normalized point, keeping the rect's size.
    /// </summary>
    public static void SetPivotAndAnchors(this RectTransform rectTransform, Vector2 point)
    {
        var size = rectTransform.rect.size;
        rectTransform.pivot = point;
        rectTransform.anchorMin = point;
        rectTransform.anchorMax = point;
        rectTransform.sizeDelta = size;
    }
}
