/*
 * Turns one rotation definition and a dictionary of loaded sprites into the render parts of a
 * static object. Floor and cover each become a whole-texture sprite with an offset. The upright
 * isometric sprite is cut into vertical strips one map cell wide, counted separately to the left
 * and right of its shifted pivot. Each strip is placed at its own iso cell along one axis. The
 * dictionary must hold every resource name the definition uses.
 */
using System.Collections.Generic;
using Isometric;
using Map.Objects.Static.Definitions;
using UnityEngine;

namespace Map.Objects.Static
{
    public class RenderDataFactory
    {
        private readonly StaticObjectRotationDefinition _def;
        private readonly bool _flip;
        private readonly MapSortingLayer _isoLayer;
        private readonly IsometricProjector _projector;
        private readonly ViewingOptions _viewingOptions;

        public RenderDataFactory(StaticObjectRotationDefinition def, bool flip, MapSortingLayer isoLayer, IsometricProjector projector, ViewingOptions viewingOptions)
        {
            _def = def;
            _flip = flip;
            _isoLayer = isoLayer;
            _projector = projector;
            _viewingOptions = viewingOptions;
        }

        /// <summary>
        /// Parts come out in a fixed order: floor, cover, left strips, then right strips.
        /// </summary>
        public RenderData Create(Dictionary<string, Sprite> sprites)
        {
            var parts = new List<PartRenderData>();

            if (_def.Floor != null)
            {
                parts.Add(CreateFlatPart(_def.Floor, sprites[_def.Floor.ResourceName], MapSortingLayer.Floor));
            }

            if (_def.Cover != null)
            {
                parts.Add(CreateFlatPart(_def.Cover, sprites[_def.Cover.ResourceName], MapSortingLayer.Cover));
            }

            if (_def.IsometricIntact != null)
            {
                Sprite spriteIso = sprites[_def.IsometricIntact.ResourceName];
                float offsetX = _def.IsometricIntact.OffsetX;
                float offsetY = _def.IsometricIntact.OffsetY;
                float offsetZ = _def.IsometricIntact.OffsetZ;
                // Offsets are in half-sizes. For example, a sprite 4 units wide (extents.x 2) with
                // OffsetX 0.5 gets offset.x 1, so widthLeft is 1 and widthRight is 3. With
                // MapCellSize 1 that makes 1 left strip and 3 right strips.
                var offset = new Vector3(offsetX, offsetY);
                offset = Vector3.Scale(offset, spriteIso.bounds.extents);
                offset.z = offsetZ;
                Vector3 extents = spriteIso.bounds.extents;
                float widthLeft = extents.x - offset.x;
                float widthRight = extents.x + offset.x;

                int leftPartsCount = Mathf.CeilToInt(widthLeft / _viewingOptions.MapCellSize);
                int rightPartsCount = Mathf.CeilToInt(widthRight / _viewingOptions.MapCellSize);

                for (int i = 0; i < leftPartsCount; i++)
                {
                    parts.Add(GetSlice(spriteIso, i, offset, IsoPartFitting.Left));
                }

                for (int i = 0; i < rightPartsCount; i++)
                {
                    parts.Add(GetSlice(spriteIso, i, offset, IsoPartFitting.Right));
                }
            }

            return new RenderData(parts, _flip);
        }

        private PartRenderData GetSlice(Sprite sprite, int i, Vector3 Offset, IsoPartFitting fit)
        {
            // textureWidth holds the rect's rounded height and serves as the height of every
            // strip.
            float textureHeight = Mathf.Round(sprite.rect.width);
            float textureWidth = Mathf.Round(sprite.rect.height);
            Vector2 position;
            Vector2 size;

            if (fit == IsoPartFitting.Right)
            {
                // A right strip starts i cells past the pivot, shifted back by offset.x, in
                // pixels. With pivot.x 200, pixelsPerUnit 100, MapCellSize 1 and offset.x 1, strip
                // 0 starts at rect.x + 100. Its width is one cell or whatever remains up to xMax.
                position = sprite.rect.position + new Vector2(sprite.pivot.x + (i * _viewingOptions.MapCellSize - Offset.x) * sprite.pixelsPerUnit, 0);
                size = new Vector2(Mathf.Min(_viewingOptions.MapCellSize * sprite.pixelsPerUnit, sprite.rect.xMax - position.x), textureWidth);
            }
            else
            {
                // A left strip ends i cells left of the shifted pivot and starts one cell further
                // left. With the same numbers, strip 0 starts at rect.x + 0 and is 100 pixels
                // wide.
                float x = sprite.rect.position.x + sprite.pivot.x - Offset.x * sprite.pixelsPerUnit - (i + 1) * _viewingOptions.MapCellSize * sprite.pixelsPerUnit;
                float y = sprite.rect.position.y;

                size = new Vector2(_viewingOptions.MapCellSize * sprite.pixelsPerUnit, textureWidth);

                // A slice that would start before the rectangle's left edge is shortened and moved to start there.
                if (x < sprite.rect.xMin)
                {
                    size = new Vector2(x - sprite.rect.xMin + size.x, size.y);
                    x = sprite.rect.xMin;
                }

                position.x = x;
                position.y = y;
            }

            // No slice may run past the rectangle's right edge.
            if (position.x + size.x > sprite.rect.xMax)
            {
                size.x = sprite.rect.xMax - position.x;
            }

            var rect = new Rect(position, size);

            // Left strips pivot at their top-right corner and right strips at their top-left, so
            // each strip hangs from the edge it shares with its neighbour nearer the pivot.
            Vector2 pivotIso = GetIsoPivot(fit);
            // Left strip i sits i cells along iso Y, and right strip i sits i cells along iso X.
            Vector3 isoPosition = GetIsoPosition(fit, i);
            Sprite pSprite = Sprite.Create(sprite.texture, rect, pivotIso, sprite.pixelsPerUnit, 0, SpriteMeshType.FullRect);

            Vector3 pOffset = Vector3.zero;

            // Only the projected x and z are kept. The next line lifts the strip by (OffsetY + 1)
            // sprite half-heights, so OffsetY 0 lifts it one half-height, and it takes OffsetZ as
            // z.
            pOffset += Vector3.Scale(_projector.IsoToUnity(isoPosition), new Vector3(1, 0, 1));
            pOffset += new Vector3(0, (_def.IsometricIntact.OffsetY + 1) * sprite.bounds.extents.y, Offset.z);

            return new PartRenderData(pSprite, pOffset, _isoLayer);
        }

        private PartRenderData CreateFlatPart(FlatLayerDefinition def, Sprite src, MapSortingLayer layer)
        {
            Texture2D texture = src.texture;
            // The flat part uses the whole texture rather than the source sprite's rect, with a
            // centred pivot. Its offset is the definition's offsets times the new sprite's
            // half-size.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), src.pixelsPerUnit, 1, SpriteMeshType.FullRect);

            Vector3 offset = new Vector3(def.OffsetX * sprite.bounds.extents.x, def.OffsetY * sprite.bounds.extents.y);
            return new PartRenderData(sprite, offset, layer);
        }

        private Vector2 GetIsoPivot(IsoPartFitting fit)
        {
            switch (fit)
            {
                case IsoPartFitting.Left:
                    return new Vector2(1, 1);
                case IsoPartFitting.Right:
                    return new Vector2(0, 1);
                default:
                    throw new System.Exception($"Unsupported iso part fitting '{fit}'");
            }
        }

        private Vector3 GetIsoPosition(IsoPartFitting fit, int distance)
        {
            switch (fit)
            {
                case IsoPartFitting.Left:
                    return new Vector3(0, distance);
                case IsoPartFitting.Right:
                    return new Vector3(distance, 0);
                default:
                    throw new System.Exception($"Unsupported iso part fitting '{fit}'");
            }
        }

        private enum IsoPartFitting
        {
            Left,
            Right
        }
    }
}
