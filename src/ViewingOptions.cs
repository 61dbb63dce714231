/*
 * Holds fixed view settings: 100 pixels per unit, a 0.88 map cell size and zoom from 1 to 5. HD is
 * decided once, at construction, when Screen.height is at least 720.
 */
using UnityEngine;

public sealed class ViewingOptions
{
    private readonly bool _useHD;

    public ViewingOptions()
    {
        PixelsPerUnit = 100;
        MapCellSize = 0.88f;
        MinZoom = 1;
        MaxZoom = 5;
        _useHD = Screen.height >= 720;
    }

    public int PixelsPerUnit { get; private set; }
    public float MapCellSize { get; private set; }
    public float MinZoom { get; private set; }
    public float MaxZoom { get; private set; }
    public bool UseHD { get { return _useHD; } }
}
