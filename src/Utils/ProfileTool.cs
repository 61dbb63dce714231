/*
 * Runs an action synchronously and logs its wall-clock duration in whole milliseconds, before and
 * after, to the given logger or Unity's console.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Utils
{
    public class ProfileTool
    {
        public static void Notch(
            [NotNull] Action action,
            string description,
            Action<string> logger = null)
        {
            if (logger == null) logger = Debug.Log;

            logger($"[Notch] Start: {description}");

            var ticks = DateTime.Now.Ticks;

            action();

            var difference = new TimeSpan(DateTime.Now.Ticks - ticks);

            // For example 1234.6 ms rounds to 1235; if the action throws, the Done line is never
            // logged.
            var msecSpent = Mathf.RoundToInt((float) difference.TotalMilliseconds);

            logger($"[Notch] Done in {msecSpent}ms: {description}");
        }
    }
}
