using UnityEngine;

/// <summary>
/// A two-colour vertical gradient over the text on the same object, shown while enabled.
/// </summary>
public class GradientColor : MonoBehaviour
{
    public Color firstColor = Color.white;
    public Color secondColor = Color.white;
}
