/*
 * Maps a 2D direction to a string through inspector-set angle sectors, measured counterclockwise
 * from the positive x axis in degrees from 0 to 360.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ModestTree
{
    [Serializable]
    public class Sector
    {
        public float From;
        public float To;
        public string Value;
    }

    [Serializable]
    public class AngleConverter
    {
        [SerializeField] private List<Sector> _sectors;

        public string GetAssociatedValue(Vector2 point)
        {
            var angle = Vector2.SignedAngle(Vector2.right, point);
            Debug.LogFormat("angle original {0}", angle);
            // SignedAngle returns -180 to 180. For example, (0,-1) gives -90, which becomes 270.
            if (angle < 0)
            {
                angle += 360;
            }

            Debug.LogFormat("angle converted {0}", angle);
            // The first sector whose inclusive bounds hold the angle wins, so a shared boundary
            // goes to the earlier sector; no match throws InvalidOperationException.
            return _sectors.First(it => it.From <= angle && it.To >= angle).Value;
        }
    }
}
