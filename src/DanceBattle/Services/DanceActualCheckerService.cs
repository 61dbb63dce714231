/*
 * When the app resumes, finishes the dance battle through a DanceBattleFinisher if the cooldown
 * service reports that the cooldown has expired. The constructor subscribes to resume events and
 * Dispose unsubscribes.
 */
using System;
using Ui.LoadingScreen;
using Utils;

namespace DanceBattle.Services
{
    public class DanceActualCheckerService : IDisposable
    {
        private readonly DefaultMonoBehaviour _defaultMonoBehaviour;
        private readonly DanceCooldownService _danceCooldownService;
        private readonly DanceBattleFinisher _danceBattleFinisher;

        public DanceActualCheckerService(DefaultMonoBehaviour defaultMonoBehaviour, DanceCooldownService danceCooldownService, ISplashScreenService splashScreenService)
        {
            _defaultMonoBehaviour = defaultMonoBehaviour;
            _danceCooldownService = danceCooldownService;

            _danceBattleFinisher = new DanceBattleFinisher(splashScreenService);

            _defaultMonoBehaviour.ApplicationResumed += OnApplicationResume;
        }

        private void OnApplicationResume()
        {
            // IsExpired stays false until DanceCooldownService.Reset has been called, so resuming
            // before that never finishes the battle.
            if (_danceCooldownService.IsExpired)
            {
                _danceBattleFinisher.Finish();
            }
        }

        public void Dispose()
        {
            _defaultMonoBehaviour.ApplicationResumed -= OnApplicationResume;
        }
    }
}
