/*
 * Plays voice sounds when character interactions start or are rejected. The constructor subscribes
 * to both events of the interaction service. Each handler builds a sound name from the
 * definition's base sound plus lowercase gender words for the participants, looked up through the
 * stats service. The sound then plays after the definition's delay, through a coroutine started on
 * a shared MonoBehaviour. An empty base sound name skips the handler entirely.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Map.Objects.Characters;
using Services;
using Services.CharactersInteractions;
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Sound
{
    public class InteractionsSoundsManager
    {
        private readonly InteractionsHandlingService _interactionsHandlingService;
        private readonly ISoundManager _soundManager;
        private readonly DefaultMonoBehaviour _defaultMonoBehaviour;
        
        /// <summary>
        /// Gives the gender word used in sound names. A gender missing from this table makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<CharacterGender, string> genderLiterals = new Dictionary<CharacterGender, string> { {CharacterGender.Male, "male"}, {CharacterGender.Female, "female"} };
        private readonly CharacterStatsService _characterStatsService;

        [Inject]
        public InteractionsSoundsManager(InteractionsHandlingService interactionsHandlingService,
            ISoundManager soundManager, DefaultMonoBehaviour defaultMonoBehaviour, CharacterStatsService characterStatsService)
        {
            _characterStatsService = characterStatsService;
            _interactionsHandlingService = interactionsHandlingService;
            _soundManager = soundManager;
            _defaultMonoBehaviour = defaultMonoBehaviour;
            _interactionsHandlingService.InteractionRejected += OnInteractionrejected;
            _interactionsHandlingService.InteractionStarted += OnInteractionStarted;
        }

        private void OnInteractionStarted(InteractionsHandlingService.InteractionData interactionData)
        {
            // Returning early here also avoids the stats lookups when the definition has no accept
            // sound.
            if (string.IsNullOrEmpty(interactionData.InteractionDefinition.AcceptSound))
            {
                return;
            }
            
            string soundName = null;
            switch (interactionData.InteractionDefinition.RelationType)
            {
                case RelationType.Single:
                {
                    var gender = _characterStatsService.GetCharacterStats(interactionData.InitiatorId).Gender;
                    // Single interactions use only the initiator's gender, so AcceptSound "hug"
                    // with a male initiator gives "hug_male_1".
                    soundName = $"{interactionData.InteractionDefinition.AcceptSound}_{genderLiterals[gender]}_1";
                }
                    break;
                case RelationType.Pair:
                {
                    var initiatorGender = _characterStatsService.GetCharacterStats(interactionData.InitiatorId).Gender;
                    var acceptorGender = _characterStatsService.GetCharacterStats(interactionData.AcceptorId).Gender;
                    
                    // Pair interactions add the acceptor's gender, so "hug" with a male initiator
                    // and a female acceptor gives "hug_male_female_1".
                    soundName = $"{interactionData.InteractionDefinition.AcceptSound}_{genderLiterals[initiatorGender]}_{genderLiterals[acceptorGender]}_1";
                }
                    break;
                default:
                    // Any other relation type throws inside the event handler, so the exception
                    // reaches whoever raised InteractionStarted.
                    throw new ArgumentOutOfRangeException();
            }

            _defaultMonoBehaviour.StartCoroutine(DelayedPlaySound(soundName, interactionData.InteractionDefinition.AcceptSoundDelay));
        }

        private void OnInteractionrejected(InteractionsHandlingService.InteractionData interactionData)
        {
            if (string.IsNullOrEmpty(interactionData.InteractionDefinition.RejectSound))
            {
                return;
            }

            // Rejections always use the two-gender name form, whatever the relation type, so both
            // participants' stats must be resolvable.
            var initiatorGender = _characterStatsService.GetCharacterStats(interactionData.InitiatorId).Gender;
            var acceptorGender = _characterStatsService.GetCharacterStats(interactionData.AcceptorId).Gender;

            _defaultMonoBehaviour.StartCoroutine(DelayedPlaySound($"{interactionData.InteractionDefinition.RejectSound}_{genderLiterals[initiatorGender]}_{genderLiterals[acceptorGender]}_1", interactionData.InteractionDefinition.RejectSoundDelay));
        }

        /// <summary>
        /// The delay is in seconds, and WaitForSeconds follows scaled game time. The sound goes to
        /// the "CharactersSounds" layer.
        /// </summary>
        private IEnumerator DelayedPlaySound(string soundName, float delay)
        {
            yield return new WaitForSeconds(delay);
            _soundManager.Play(SoundType.Interactions, soundName, "CharactersSounds", false);
            yield return null;
        }
    }
}
