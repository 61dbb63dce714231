/*
 * Base for the conditions that can lock a location. Subclasses decide availability and supply
 * format arguments for notice and message text, while JSON supplies the color set, priority and
 * notice key. Subclasses raise Avoided through InvokeAvoidedEvent when their condition is met, and
 * Clear releases whatever they subscribed to.
 */
using System;
using Assets.Scripts.Services;
using static Common.ResourceProvider;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Services.Location.Lockers
{
    public abstract class ALocationLocker
    {
        [Inject]
        protected ImageManager ImageManager;

        public event Action Avoided = () => { };
        [JsonProperty("color_set")]
        public BubbleViewColorSet ColorSet { get; protected set; }
        [JsonProperty("priority")]
        public int Priority;

        [JsonProperty("notice_i18n_key")]
        public string Notice;

        public bool IsMasked
        {
            get { return false; }
        }

        public void InvokeAvoidedEvent()
        {
            Avoided();
        }
        
        public abstract object[] NoticeObjects { get; }
        public abstract object[] MessageObjects { get; }
        public abstract bool IsAvaliable { get; }
        public abstract void Clear();
    }
}
