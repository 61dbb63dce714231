/*
 * Tutorial definition read from JSON: its type and the ordered list of checkpoints it runs
 * through.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Utils.Serialization;
using Zenject;

namespace Services.Tutorial
{
    /// <summary>
    /// Container class for flow units
    /// </summary>
    [Serializable]
    public class TutorialConfig
    {
        [JsonProperty("tutor_type")] public string TutorialType;
        
        [JsonProperty("checkpoints")] public List<Checkpoint> Checkpoints;
    }
}
