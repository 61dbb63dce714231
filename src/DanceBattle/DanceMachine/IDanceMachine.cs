/*
 * Publishes PointHitData to subscribers through a single PointHitEvent.
 */
using System;

namespace DanceBattle.DanceMachine
{
    public interface IDanceMachine
    {
        event Action<PointHitData> PointHitEvent;
    }
}
