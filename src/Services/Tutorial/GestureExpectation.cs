/*
 * Completes when the configured gesture is input after Init, judged by the lag that each input
 * carries.
 */
using System;
using DanceBattle.Signals;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("Battle")]
    [Tag("Gesture")]
    [Tag("Perform")]
    [UsedImplicitly]
    public class GestureExpectation : AExpectation
    {
        [JsonProperty("gesture_id")] private string _gestureId;

        [Inject] private InputSignal _inputSignal;

        private DateTime _initTime;
        
        public override void Init()
        {
            _inputSignal.Listen(Listener);
            _initTime = DateTime.Now;
        }

        private void Listener(string gestureId, int lag)
        {
            // Each input is backdated by its lag in milliseconds. With Init at t=0, an input at
            // 500 ms with lag 200 dates to 300 and counts, while lag 800 gives -300 and is
            // ignored.
            if (gestureId == _gestureId && DateTime.Now - TimeSpan.FromMilliseconds(lag) > _initTime)
            {
                Complete();
            }
        }

        public override void Destroy()
        {
            _inputSignal.Unlisten(Listener);
        }
    }
}
