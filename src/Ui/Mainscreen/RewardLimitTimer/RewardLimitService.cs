/*
 * Tracks a regenerating limit. Initialize restores it from the stored initial state plus the
 * periods elapsed since its last update, and a coroutine on the shared behaviour adds one each
 * period until MaxLimit. LimitDecreased events from the multiplayer service take one away and
 * restart regeneration when it had stopped. The timer view model reads CurrentLimit and
 * SecondsToNextUpdate, so Initialize must run first; Dispose detaches the handler and stops the
 * coroutine.
 */
using System;
using System.Collections;
using Installers;
using Network.Responses;
using Services.Network;
using UnityEngine;
using Utils;

namespace Ui.Mainscreen.RewardLimitTimer
{
    public class RewardLimitService : IDisposable
    {
        private readonly DefaultMonoBehaviour _defaultMonoBehaviour;
        private readonly ZeroSceneInitQueueData _zeroSceneInitQueueData;
        private readonly MultiplayerService _multiplayerService;
        private int _period;

        private Coroutine _coroutine;
        public long SecondsToNextUpdate;

        public RewardLimitService(DefaultMonoBehaviour defaultMonoBehaviour, ZeroSceneInitQueueData zeroSceneInitQueueData,
            MultiplayerService multiplayerService)
        {
            _defaultMonoBehaviour = defaultMonoBehaviour;
            _zeroSceneInitQueueData = zeroSceneInitQueueData;
            _multiplayerService = multiplayerService;
        }

        public int MaxLimit { get; private set; }
        public ObservedValue<int> CurrentLimit { get; private set; }

        public void Initialize()
        {
            var limitsData = _zeroSceneInitQueueData.CharacterInitialState.LimitsData;
            MaxLimit = limitsData.MaxLimit;
            _period = limitsData.Period;

            var secondsPassed = (DateTime.Now - limitsData.LastUpdate.ToDateTime()).TotalSeconds;
            var incrementEquivalent = secondsPassed / limitsData.Period;
            var rested = limitsData.CurrentLimit + incrementEquivalent;
            
            if (rested > limitsData.MaxLimit)
                rested = limitsData.MaxLimit;

            // Example: Period 600, 1500 seconds passed, stored limit 2 and MaxLimit 5 give 2 + 2.5
            // = 4.5, cast down to 4, and 600 - 1500 % 600 = 300 seconds to the next step.
            CurrentLimit = new ObservedValue<int>((int)rested);
            if (rested < MaxLimit)
            {
                SecondsToNextUpdate = (long)(limitsData.Period - secondsPassed % limitsData.Period);
                _coroutine = _defaultMonoBehaviour.StartCoroutine(Incrementor());
            }

            _multiplayerService.LimitDecreased += OnLimitDecrease;
        }

        public void Dispose()
        {
            _multiplayerService.LimitDecreased -= OnLimitDecrease;
            if (_coroutine != null)
                _defaultMonoBehaviour.StopCoroutine(_coroutine);
        }

        private IEnumerator Incrementor()
        {
            do
            {
                yield return new WaitForSeconds(SecondsToNextUpdate);
                // The full period is stored before the increment so Changed handlers reading
                // SecondsToNextUpdate see the next interval.
                SecondsToNextUpdate = _period;
                CurrentLimit.Value++;
            } while (CurrentLimit.Value < MaxLimit);

            // Cleared so OnLimitDecrease knows regeneration stopped and starts it again.
            _coroutine = null;
        }

        private void OnLimitDecrease()
        {
            CurrentLimit.Value--;
            if (_coroutine == null)
            {
                SecondsToNextUpdate = _period;
                _coroutine = _defaultMonoBehaviour.StartCoroutine(Incrementor());
            }
        }
    }
}
