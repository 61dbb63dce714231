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
        // The loop starts at maxAllowedChildrenCount - 1, so only maxAllowedChildrenCount - 1
        // children are kept. A limit of 3 keeps indices 0 and 1.
        for (int i = (maxAllowedChildrenCount - 1); i < children.Count; i++)
        {
            childrenForTrash.Add(children[i]);
        }

        foreach (var child in childrenForTrash)
        {
            Object.Destroy(child.gameObject);
        }
    }
}
