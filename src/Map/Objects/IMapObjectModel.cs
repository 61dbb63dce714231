/*
 * A map object with an id, isometric X, Y and Z coordinates, a Vector3 position getter and a
 * PositionChanged event.
 */
using System;
using UnityEngine;

namespace Map.Objects
{
    public interface IMapObjectModel
    {
        event Action PositionChanged;
        int Id { get; }
        float IsoX { get; }
        float IsoY { get; }
        float IsoZ { get; }
        Vector3 GetPosition();
    }
}
