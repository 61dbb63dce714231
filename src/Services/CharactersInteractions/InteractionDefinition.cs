/*
 * Describes a character-to-character interaction deserialized from JSON and exposed as an
 * obtainable item of type Interaction. Its fields hold the price, relation and action type,
 * timeout, acceptance and positioning requirements, animations, localization keys, sounds,
 * availability and distance. Obtainers are built lazily through ObtainersFactory, which must be
 * injected before Obtainers is first read.
 */
using Newtonsoft.Json;
using Services.StuffObtainigService;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace Services.CharactersInteractions
{
    public class InteractionDefinition : IObtainableItem
    {
        /// <summary>
        /// This id is matched against bundle opening actions in ObtainedFromBundle.
        /// </summary>
        [JsonProperty("iid")]
        public string Id { get; set; }

        /// <summary>
        /// Json.NET can assign the private setter because the property carries JsonProperty.
        /// </summary>
        [JsonProperty("price")]
        public int Price { get; private set; }

        [JsonProperty("relation_type")]
        public RelationType RelationType;

        [JsonProperty("action_type")]
        public ActionType ActionType;

        [JsonProperty("action_timeout")]
        public int Timeout;

        [JsonProperty("accept_required")]
        public bool NeedsAccept;

        [JsonProperty("close_up_required")]
        public bool ShouldCloseUp;

        [JsonProperty("look_at_required")]
        public bool ShouldLookAt;

        [JsonProperty("relationship_points")]
        public int InteractionPoints;

        [JsonProperty("icon_name")]
        public string Icon;

        [JsonProperty("animation")]
        public Animation Animation;

        [JsonProperty("reply_animation")]
        public Animation ReplyAnimation;

        [JsonProperty("reject_animation")]
        public Animation RejectAnimation;

        [JsonProperty("button_name_i18n_key")]
        public string NameKey;

        [JsonProperty("request_i18n_key")]
        public string RequestKey;

        [JsonProperty("timeout_i18n_key")]
        public string TimeOutKey;

        [JsonProperty("accept_i18n_key")]
        public string AcceptKey;

        [JsonProperty("reject_i18n_key")]
        public string DeclineKey;

        [JsonProperty("wait_i18n_key")]
        public string WaitKey;

        [JsonProperty("notification_i18n_key")]
        public string NotificationKey;

        [JsonProperty("notification_time")]
        public NotificationTimeEnum NotificationTime;

        [JsonProperty("notification_color")]
        public string Color;

        [JsonProperty("accept_sound")]
        public string AcceptSound;

        [JsonProperty("accept_sound_delay")]
        public float AcceptSoundDelay;

        [JsonProperty("reject_sound")]
        public string RejectSound;

        [JsonProperty("reject_sound_delay")]
        public float RejectSoundDelay;

        [JsonProperty("availability_conditions")]
        public AvailabilityConditions AvailabilityConditions;

        [JsonProperty("distance")]
        public int Distance;

        [JsonProperty("lock_motion")]
        public bool LockMotion;

        [JsonProperty("allow_diagonal")]
        public bool AllowDiagonal;

        /// <summary>
        /// Always Interaction, whatever the JSON contains.
        /// </summary>
        public ItemType ItemType => ItemType.Interaction;

        public string I18NKey => NameKey;

        public string PrevievImage => Icon;

        public string SetId { get; set; }


        /// <summary>
        /// True when the bundle's Actions list holds a string exactly equal to Id.
        /// </summary>
        public bool ObtainedFromBundle(global::Network.Responses.BundleOpeningResponse bundleOpeningResponse)
        {
            return bundleOpeningResponse.Actions.Any(it => it == Id);
        }

        /// <summary>
        /// Item identity is SetId, not the interaction Id.
        /// </summary>
        public string ItemId => SetId;

        /// <summary>
        /// There is no preview asset bundle, and the colour pattern is always the default.
        /// </summary>
        public string PreviewAssetBundlePath => null;

        public PatternDefinition ColorPattern => PatternDefinition.Default;

        /// <summary>
        /// Zenject sets this through OnPostInject, and Uninject clears it.
        /// </summary>
        private ObtainersFactory _obtainersFactory;
        [Inject]
        private void OnPostInject(ObtainersFactory obtainersFactory)
        {
            _obtainersFactory = obtainersFactory;
        }
        public void Uninject()
        {
            _obtainersFactory = null;
        }

        /// <summary>
        /// Built once on first read and returned from then on. If Uninject runs before the first
        /// read, Obtainers throws NullReferenceException; if it runs after, the cached list is
        /// still returned.
        /// </summary>
        private List<IObtainer> _obtainers;

        /// <summary>
        /// They are not Unzenjected, because this item is used only at creation
        /// </summary>
        public IEnumerable<IObtainer> Obtainers => _obtainers ?? (_obtainers = _obtainersFactory.GetItemObtainers(this).ToList());
    }

    /// <summary>
    /// Lists of location and event-type ids, keyed by the spellings the JSON uses.
    /// </summary>
    public class AvailabilityConditions
    {
        [JsonProperty("avaliable_in_locations")]
        public List<string> AvaliableInLocations;
        [JsonProperty("avaliable_in_event_types")]
        public List<string> AvaliableInEventTypes;
    }

    /// <summary>
    /// Animation id with an iteration count that ushort limits to 0 through 65535.
    /// </summary>
    public class Animation
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("iterations")]
        public ushort Iteartions;
    }
}
