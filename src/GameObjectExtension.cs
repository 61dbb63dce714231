/*
 * Helpers for finding objects in the Unity scene hierarchy: building a slash path for an object
 * and collecting components of a type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class GameObjectExtension
{
    /// <summary>
    /// Walks up through the parents, adding each name to the front. For example, Button under Panel
    /// under Canvas gives "/Canvas/Panel/Button".
    /// </summary>
    public static string GetPath(this GameObject gameObject)
    {
        var path = "/" + gameObject.name;
        while (gameObject.transform.parent != null)
        {
            gameObject = gameObject.transform.parent.gameObject;
            path = "/" + gameObject.name + path;
        }

        return path;
    }
    
    /// <summary>
    /// Searches only the root objects of the scene named "DanceBattle". Passing true makes inactive
    /// children count too.
    /// </summary>
    public static List<T> FindObjectsOfTypeAll<T>()
    {
        List<T> results = new List<T>();

        var rootGOs = SceneManager.GetSceneByName("DanceBattle").GetRootGameObjects().ToList();

        foreach (var go in rootGOs)
        {
            results.AddRange(go.transform.GetComponentsInChildren<T>(true));
        }
        
        return results;
    }
}
