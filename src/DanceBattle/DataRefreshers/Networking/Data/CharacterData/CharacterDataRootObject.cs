/*
 * Defines the JSON shapes for the battle participants. Each character has its sex, level, name,
 * and body and wear items, where each item is an item id and a pattern id. The participants object
 * pairs the player's character with the bot's character and adds a difficulty value.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using DanceBattle.InputSource;
using Map.Objects.Characters;
using Newtonsoft.Json;
using Npc;
using UnityEngine;

namespace DanceBattle.DataRefreshers.Networking.Data.CharacterData
{
    public class AppearanceItem
    {
        [JsonProperty("item_id")]   public string ItemId  { get; private set; }
        [JsonProperty("pattern_id")]public string Pattern { get; private set; }
    }

    public class CharacterData
    {
        /// <summary>
        /// The sex key is read through GenderConverter into the gender enum.
        /// </summary>
        [JsonProperty("sex"),    JsonConverter(typeof(GenderConverter))] public CharacterGender    CharacterGender   { get; private set; }
        [JsonProperty("level")]                                          public int               Level     { get; private set; }
        [JsonProperty("name")]                                           public string                       Name      { get; private set; }
        [JsonProperty("body_items")]                                     public List<AppearanceItem>         Body     { get; private set; }
        [JsonProperty("wear_items")]                                     public List<AppearanceItem> Clothes    { get; private set; }
    }
    
    public class DanceBattleParticipantsData
    {
        /// <summary>
        /// The player comes from "character" and the opponent from "bot", and both use the same
        /// CharacterData shape.
        /// </summary>
        [JsonProperty("character")]          public CharacterData PlayerCharacterData { get; private set; }
        [JsonProperty("bot")]                public CharacterData BotCharacterData    { get; private set; }
        /// <summary>
        /// Unlike the other members, this is a public field. It is mapped from difficulty_mp.
        /// </summary>
        [JsonProperty("difficulty_mp")]      public float         Complicity;
    }
}
