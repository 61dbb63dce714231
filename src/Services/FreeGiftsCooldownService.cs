/*
 * Keeps, for each gift id, the time that free gift unlocks again, and answers how long remains.
 * Init loads the starting times and must run before GetCooldown. After that, updates from the
 * multiplayer service add or overwrite entries until the main scene's destroy signal unsubscribes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Network;
using Services.Network.Messages;
using Zenject;

namespace Services
{
    public class FreeGiftsCooldownService
    {
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        private Dictionary<string, DateTime> _unlockTimes;

        [Inject]
        private void OnPostInject()
        {
            Subscribe();
        }

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.GiftCooldownUpdated += OnGiftCooldownUpdated;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.GiftCooldownUpdated -= OnGiftCooldownUpdated;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        public void Init(IEnumerable<KeyValuePair<string, DateTime>> unlockTimes)
        {
            // ToDictionary throws on a repeated gift id.
            _unlockTimes = unlockTimes.ToDictionary(p => p.Key, p => p.Value);
        }

        public TimeSpan GetCooldown(string giftId)
        {
            if (!_unlockTimes.ContainsKey(giftId))
            {
                return TimeSpan.Zero;
            }

            // Times are compared with UtcNow, so stored times are expected in UTC. Unknown ids and
            // past times both give zero; an unlock at 12:05 with now at 12:00 gives 5 minutes.
            if (_unlockTimes[giftId] <= DateTime.UtcNow)
            {
                return TimeSpan.Zero;
            }

            return _unlockTimes[giftId] - DateTime.UtcNow;
        }

        private void OnGiftCooldownUpdated(GiftCooldownUpdatedMessage message)
        {
            _unlockTimes[message.GiftId] = message.UnlockTime.ToDateTime();
        }
    }
}
