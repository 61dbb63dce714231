/*
 * Builds a character's display data from its gender and item list and announces it to listeners.
 * Refresh turns each item into a lookup part and asks the skin service for display data. It
 * handles the returned future at once if it has already finished or been cancelled, or later
 * through the future's events. On completion the data is stored and DisplayDataChanged fires; on
 * cancellation only an error is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.Character;
using Map.Objects.Characters;
using Services.Definitions;
using Services.Network;
using Services.Skinning;
using Skinning.BodyParts;
using UnityEngine;
using Zenject;

namespace DanceBattle.Character
{
    public class CharacterViewModel : Map.Objects.Characters.ILookUpProvider
    {
        private readonly CharacterLookupPart.Factory _characterLookupPartFactory;
        private readonly SkinService _skinService;

        public CharacterViewModel(SkinService skinService, CharacterLookupPart.Factory characterLookupPartFactory)
        {
            _skinService = skinService;
            _characterLookupPartFactory = characterLookupPartFactory;
        }

        /// <summary>
        /// Starts with an empty handler so Invoke never meets a null delegate.
        /// </summary>
        public event Action<CharacterDisplayData> DisplayDataChanged = a => { };
        
        public CharacterDisplayData DisplayData { get; private set; }
        public CharacterGender Gender { get; private set; }

        public void Refresh(CharacterLookupData characterLookupData)
        {
            Gender = characterLookupData.CharacterGender;
            // ToList runs the factory for every item here, so an unsupported item type throws from
            // Refresh itself.
            var lookupParts = characterLookupData.LookUp.Select<ItemReceivedResponse.ItemId, ILookupPart>(it => _characterLookupPartFactory.Create(it)).ToList();
            
            var displayDataFuture = _skinService.GetDisplayData(Gender, lookupParts);
            if (displayDataFuture.IsCompleted)
            {
                DisplayDataFutureOnCompleted(displayDataFuture);
            }
            else if (displayDataFuture.IsCancelled)
            {
                DisplayDataFutureOnCancelled(displayDataFuture);
            }
            else
            {
                displayDataFuture.Completed += DisplayDataFutureOnCompleted;
                displayDataFuture.Cancelled += DisplayDataFutureOnCancelled;
            }
        }

        private void DisplayDataFutureOnCancelled(Utils.IFuture<CharacterDisplayData> displayDataFuture)
        {
            // Detaching both handlers in either outcome leaves the future holding no callback into
            // this model.
            displayDataFuture.Completed -= DisplayDataFutureOnCompleted;
            displayDataFuture.Cancelled -= DisplayDataFutureOnCancelled;

            Debug.LogError("Failed to load DisplayData");
        }

        private void DisplayDataFutureOnCompleted(Utils.IFuture<CharacterDisplayData> displayDataFuture)
        {
            displayDataFuture.Completed -= DisplayDataFutureOnCompleted;
            displayDataFuture.Cancelled -= DisplayDataFutureOnCancelled;
            
            DisplayData = displayDataFuture.Result;
            
            DisplayDataChanged.Invoke(DisplayData);
        }

        /// <summary>
        /// Input for Refresh: the items the character wears and its gender.
        /// </summary>
        public class CharacterLookupData
        {
            public CharacterLookupData(IEnumerable<ItemReceivedResponse.ItemId> lookUp, CharacterGender characterGender)
            {
                LookUp = lookUp;
                CharacterGender = characterGender;
            }

            public IEnumerable<ItemReceivedResponse.ItemId> LookUp { get; private set; }
            public CharacterGender CharacterGender { get; private set; }
        }
    }
}
