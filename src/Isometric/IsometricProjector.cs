using UnityEngine;

namespace Isometric
{
    /// <summary>
    /// Converts between iso grid coordinates (x, y along the cell axes, z up) and Unity space. One
    /// step along an axis moves MapCellSize sideways and half that downwards, so cell (0, 0) is the
    /// top corner of the map, (0, height) the left, (width, 0) the right and (width, height) the
    /// bottom, as the camera's map rect takes them. Unity z falls as x + y grows, so cells further
    /// back, higher on the screen, sort behind.
    /// </summary>
    public class IsometricProjector
    {
        private const float DepthPerCell = 0.01f;

        private readonly float _halfWidth;
        private readonly float _halfHeight;

        public IsometricProjector(ViewingOptions viewingOptions)
        {
            _halfWidth = viewingOptions.MapCellSize;
            _halfHeight = viewingOptions.MapCellSize / 2f;
        }

        public Vector3 IsoToUnity(Vector3 iso)
        {
            return new Vector3(
                (iso.x - iso.y) * _halfWidth,
                -(iso.x + iso.y) * _halfHeight + iso.z * 2f * _halfHeight,
                -(iso.x + iso.y) * DepthPerCell);
        }

        /// <summary>
        /// The iso point on the ground (z = 0) under a Unity-space point.
        /// </summary>
        public Vector2 ScreenToIsoVector(Vector3 unity)
        {
            float x, y;
            ScreenToIso(unity.x, unity.y, out x, out y);
            return new Vector2(x, y);
        }

        public void ScreenToIso(float unityX, float unityY, out float isoX, out float isoY)
        {
            var across = unityX / _halfWidth;
            var down = -unityY / _halfHeight;
            isoX = (down + across) / 2f;
            isoY = (down - across) / 2f;
        }
    }
}
