/*
 * One sprite piece to draw: the sprite itself, its offset from the object's origin and the map
 * sorting layer it belongs to.
 */
using UnityEngine;

namespace Map.Objects.Static
{
    public class PartRenderData
    {
        public PartRenderData(Sprite sprite, Vector3 offset, MapSortingLayer layer)
        {
            Sprite = sprite;
            Offset = offset;
            Layer = layer;
        }

        public Sprite Sprite { get; private set; }

        public Vector3 Offset { get; private set; }

        public MapSortingLayer Layer { get; private set; }
    }
}
