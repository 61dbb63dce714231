/*
 * Base for listeners that are built from JSON config. A subclass hooks an event source in
 * Subscribe and picks an event id. Play maps that id through EventSounds to a sound, which plays
 * on the listener's layer. Validate checks the config's keys against the subclass's SFXEventId
 * constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Services.Sound;
using UnityEngine;
using Zenject;
using Object = System.Object;

namespace DanceBattle.SFX
{
    /// <summary>
    /// Marks a private string constant in a listener subclass as an event id that Validate accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SFXEventId : Attribute
    {
    }

    public abstract class ASFXEventListener
    {
        [JsonProperty("layer")]
        public readonly string Layer;

        [JsonProperty("event_sounds")]
        public readonly Dictionary<string, string> EventSounds;

        [Inject]
        private SoundManager _soundManager;

        public abstract void Subscribe();

        public abstract void Unsubscribe();

        public void Validate()
        {
            List<string> sfxEventIds = new List<string>();

            // GetType returns the concrete subclass, so this finds that subclass's own private
            // constants. Consts count as static fields.
            List<FieldInfo> properties = GetType()
                .GetFields(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(prop => prop.IsDefined(typeof(SFXEventId), false)).ToList();

            foreach (FieldInfo property in properties)
            {
                // IsLiteral together with not IsInitOnly picks out a const rather than a static
                // readonly field. GetValue ignores the instance for static fields.
                if (property.IsLiteral && !property.IsInitOnly && property.FieldType == typeof(string))
                {
                    sfxEventIds.Add(property.GetValue(this).ToString());
                }
                else
                {
                    Debug.LogError("SFXEventId shiuld be used with constants only");
                }
            }

            foreach (var eventSoundPair in EventSounds)
            {
                // An unknown key is only logged. The entry stays in EventSounds, so Play can still
                // use it.
                if (!sfxEventIds.Contains(eventSoundPair.Key))
                    Debug.LogErrorFormat("using unsupported event type {0} in class {1}", eventSoundPair.Key, GetType().Name);
            }
        }

        protected void Play(string eventId)
        {
            // An id missing from the config produces a warning rather than an error, and nothing
            // plays.
            if (!EventSounds.TryGetValue(eventId, out string soundName))
            {
                Debug.LogWarningFormat("Missing sounds for event {0}", eventId);
                return;
            }

            if (Application.isEditor)
            {
                Debug.LogFormat("<color=\"blue\">Play {0} in layer {1}</color>", soundName, Layer);
            }

            _soundManager.Play(SoundType.DanceSounds, soundName, Layer, false, ".ogg");
        }
    }
}
