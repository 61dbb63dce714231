/*
 * A container data provider that also stores the bot's input events. They are assigned before the
 * base SetData raises DataReady, so handlers can already read them.
 */
using System.Collections.Generic;
using DanceBattle.InputSource;
using DanceBattle.Tmp;
using Newtonsoft.Json;
using UnityEngine;

namespace DanceBattle.DataRefreshers
{
    public class BotContainerDataProvider : AContainerDataProvider
    {
        public List<InputEvent> InputEvents { get; private set; }
      
        public void SetData(TrackData trackData, CharacterInitialData characterInitialData, List<InputEvent> inputEvents)
        {
            InputEvents = inputEvents;
      
            SetData(trackData, characterInitialData);
        }
    }
}
