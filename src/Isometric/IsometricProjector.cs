using UnityEngine;

namespace Isometric
{
    /// <summary>
    /// Converts between iso grid coordinates (x, y along the cell axes, z up) and Unity space. One
    /// step along an axis moves MapCellSize sideways and half that upwards, so cell (0, 0) is the
    /// bottom corner of the map, (0, height) the left, (width, 0) the right and (width, height)
    /// the top. Unity z grows with x + y, so cells further back sort behind.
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
                (iso.x + iso.y) * _halfHeight + iso.z * 2f * _halfHeight,
                (iso.x + iso.y) * DepthPerCell);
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
            var up = unityY / _halfHeight;
            isoX = (up + across) / 2f;
            isoY = (up - across) / 2f;
        }
    }
}
