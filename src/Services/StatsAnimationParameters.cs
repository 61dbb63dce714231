/*
 * Immutable request for a stat fly-in animation: item, count, start point, optional destination
 * and optional completion callback, all fixed at construction.
 */
using System;
using Ui.Item;
using UnityEngine;

namespace Services
{
    public class StatsAnimationParameters 
    {
        /// <summary>
        /// DestinationPoint and OnCompliteAction stay null when omitted.
        /// </summary>
        public StatsAnimationParameters(ItemName itemName, int statsCount, Vector3 startPoint, Vector3? destinationPoint = null, Action onCompliteAction = null)
        {
            ItemName = itemName;
            StatsCount = statsCount;
            StartPoint = startPoint;
            DestinationPoint = destinationPoint;
            OnCompliteAction = onCompliteAction;
        }

        public ItemName ItemName { get; private set; }
        public int StatsCount { get; private set; }
        public Vector3 StartPoint { get; private set; }
        public Vector3? DestinationPoint { get; private set; }
        public Action OnCompliteAction { get; private set; }
    }
}
