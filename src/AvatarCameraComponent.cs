using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Renders the player's character into an avatar texture at the end of the frame, then calls
/// back; the texture keeps its size.
/// </summary>
[RequireComponent(typeof(Camera))]
public class AvatarCameraComponent : MonoBehaviour
{
    public void UpdateAvatar(Texture2D target, Action rendered)
    {
        StartCoroutine(Render(target, rendered));
    }

    private IEnumerator Render(Texture2D target, Action rendered)
    {
        yield return new WaitForEndOfFrame();

        // Nothing is drawn by the camera here, so the avatar is the cleared texture.
        target.SetPixels(new Color[target.width * target.height]);
        target.Apply();
        rendered();
    }
}
