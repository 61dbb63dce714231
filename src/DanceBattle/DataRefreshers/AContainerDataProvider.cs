/*
 * Base holder for a dancer's track data and character data. SetData assigns both values and then
 * raises DataReady, so subscribers read values that are already set.
 */
using System;
using DanceBattle.Tmp;
using UnityEngine;

namespace DanceBattle.DataRefreshers
{
    public abstract class AContainerDataProvider
    {
        public event Action DataReady = () => { } ;
        public TrackData          TrackData          { get; private set; }
        public CharacterInitialData      CharacterInitialData      { get; private set; }

        protected void SetData(TrackData trackData, CharacterInitialData  characterInitialData)
        {
            TrackData               = trackData;
            CharacterInitialData    = characterInitialData;
            DataReady();
        }
    }
}
