/*
 * One timeline sample from the round JSON. It holds its sample and tail ids, its type, its length,
 * its animation names and its list of dance action point data.
 */
using System;
using System.Collections.Generic;
using DanceBattle.DataRefreshers;
using DanceBattle.TimeLine.DataModel;
using Newtonsoft.Json;

namespace DanceBattle.Networking.RoundData
{
    public class SampleData
    {
        [JsonProperty("sample_id")]   public string  SampleId;
        [JsonProperty("tail_id")]     public string  TailId;
        [JsonProperty("type")]        public SampleType Type;
        [JsonProperty("length")]        public int Duration;
        [JsonProperty("animations")]    public List<string> Animations { get; set; }

        [JsonProperty("timeline")]
        public List<DanceActionPointData> Timeline;
    }
}
