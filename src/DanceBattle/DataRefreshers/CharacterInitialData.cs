/*
 * Describes a dancer's character setup: look items, gender, complicity, error animation, name,
 * level and charisma multiplier. These are fixed through the constructor. Dance animations and
 * timing have public setters and are filled in separately. The refresher passes all of these to
 * the animation, score, view and stats models.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data.CharacterData;
using Newtonsoft.Json;
using static Services.Network.ItemReceivedResponse;
using Map.Objects.Characters;
using Npc;
using UnityEngine;

namespace DanceBattle.DataRefreshers
{
    public class CharacterInitialData
    {
        public CharacterInitialData(List<ItemId> characterLookup, CharacterGender gender, float complicity, string errorAnimation, string name, int level, float charismaMultiplier)
        {
            CharacterLookup       = characterLookup;
            Gender                = gender;
            Complicity            = complicity;
            ErrorAnimation        = errorAnimation;
            Name                  = name;
            Level                 = level;
            CharismaMultiplier    = charismaMultiplier;
        }

        public int                       Level      { get; private set; }
        public string                    Name       { get; private set; }
        public List<ItemId>              CharacterLookup { get; private set; }

        /// <summary>
        /// Serialized through GenderConverter rather than as a plain enum value.
        /// </summary>
        [JsonConverter(typeof(GenderConverter))]
        public CharacterGender           Gender     { get; private set; }
        public float                     Complicity { get; private set; }
        /// <summary>
        /// This and Timing are not constructor parameters, so they stay null unless they are
        /// assigned after construction.
        /// </summary>
        public List<List<string>>        DanceAnimations   { get; set; }
        public List<int>                 Timing     { get; set; }
        public string                    ErrorAnimation  { get; private set; }
        public float                     CharismaMultiplier { get; private set; }
    }
}
