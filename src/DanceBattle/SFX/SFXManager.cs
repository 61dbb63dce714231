/*
 * Loads the listener list from a JSON resource on initialization and wires up each listener. On
 * dispose it undoes the subscriptions and removes the sound layers.
 */
using System;
using System.Collections.Generic;
using Services.Sound;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace DanceBattle.SFX
{
    public class SFXManager : IDisposable, IInitializable
    {
        public const string ConfigPath = "DanceBattle/SfxConfig";

        private readonly DiContainer _diContainer;
        private List<ASFXEventListener> _listeners;

        private readonly ISoundManager _soundManager;

        public SFXManager(DiContainer diContainer, ISoundManager soundManager)
        {
            _diContainer = diContainer;
            _soundManager = soundManager;
        }

        public void Initialize()
        {
            // Resources.Load returns null for a missing asset, so a text asset must exist at this
            // path.
            TextAsset textAsset = Resources.Load<TextAsset>(ConfigPath);
            SFXConfig sfxConfig = JsonConvert.DeserializeObject<SFXConfig>(textAsset.text);

            _listeners = sfxConfig.Listeners;

            //subscribe
            foreach (ASFXEventListener listener in _listeners)
            {
                // Injection must run before Subscribe, because the handlers read injected models
                // and Play uses the injected sound manager.
                _diContainer.Inject(listener);
                listener.Validate();
                listener.Subscribe();
                // Each listener's layer is added after that listener subscribes. Listeners that
                // share a layer name each add it again.
                _soundManager.AddLayer(listener.Layer);
            }
        }

        public void Dispose()
        {
            _listeners.ForEach(it => it.Unsubscribe());

            foreach (ASFXEventListener listener in _listeners)
            {
                _soundManager.RemoveLayer(listener.Layer);
            }
        }
    }
}
