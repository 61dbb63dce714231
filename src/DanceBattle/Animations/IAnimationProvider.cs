/*
 * Exposes nested lists of base animation names, an event that reports an animation error by name,
 * and an event that starts with a list of names.
 */
using System;
using System.Collections.Generic;

namespace DanceBattle.Animations
{
    public interface IAnimationProvider
    {
        List<List<string>> BaseAnimations { get; }

        event Action<string> ErrorAnimationEvent;

        event Action<List<string>> Start;
    }
}
