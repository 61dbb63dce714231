using System;
using System.Collections.Generic;
using Api.Script.Game.DanceBattle.Provider;
using Api.Script.Game.DanceBattle.Provider.Data.DanceFight;

namespace DanceBattle.Animations
{
    public interface IAnimationProvider
    {
        List<List<string>> BaseAnimations { get; }

        event Action<string> ErrorAnimationEvent;

        event Action<List<string>> Start;
    }
}
