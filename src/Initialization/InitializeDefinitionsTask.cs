/*
 * Initialization step that downloads every kind of game definition, converts each into the form
 * DefinitionService expects, and initializes that service once all nine downloads have arrived.
 * Each request is wrapped in a DataGetter whose success callback stores its result in one field
 * through Completer, which then calls TryComplete. TryComplete returns early while any field is
 * still null, so only the last response to arrive does the conversion work. Several responses
 * carry raw JSON strings that are deserialized here, and interaction definitions are linked to
 * their interaction sets before being keyed by id. A failed request fails the whole task with one
 * generic message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle;
using DanceBattle.DanceMachine;
using Newtonsoft.Json;
using Services;
using Services.CharactersInteractions;
using Services.Definitions;
using Services.Network;
using Services.Network.Responses;
using Skinning.BodyParts;
using Skinning.Clothes;
using Utils.Task;
using Zenject;
using Map.Objects.Static.Definitions;
using Static =  Map.Objects.Static.Definitions;
using Gifts;
using Gifts.Defs;

namespace Initialization
{
    class InitializeDefinitionsTask : InitializeTask
    {
        [Inject]
        INetworkService _network;

        [Inject]
        DefinitionService _defs;

        /// <summary>
        /// Each field holds one downloaded result and stays null until its response arrives;
        /// TryComplete treats null as not yet loaded.
        /// </summary>
        Dictionary<string, int> _objectsLimits;
        List<BodyPartDefinition> _bodyPartsData;
        List<ClothDefinition> _clothesData;
        List<Static.StaticObjectDefinition> _staticObjectsData;
        List<Npc.NpcDefinition> _npcDefinitionsData;
        GiftDefinitionsResponse.GiftDefinitions _giftDefinitionsData;
        GetInteractionsDefinitionsResponse.GetInteractionsDefinitionsResponseData _interactionsDefinitionsData;
        List<Services.CollectionsService.CollectionDefinition> _collectionDefinitionsData;
        GetDanceBattleActionDefinitionsResponse.GetDanceBattleActionDefinitionsResponseData _danceBattleActionsDefinitionsData;

        protected override void OnStart()
        {
            // The first type argument is the payload type given to the success callback; for
            // string payloads the JSON is deserialized here rather than by the getter.
            new DataGetter<string, GetCollectionDefinitionsResponse>(_network.GetCollectionDefinitions,
                (x) =>
                {
                    Completer(ref _collectionDefinitionsData, JsonConvert.DeserializeObject<List<Services.CollectionsService.CollectionDefinition>>(x));
                },
                OnFailed
                );

            new DataGetter<string, GetBodyPartDefinitionsResponse>(_network.GetBodyPartDefinitions,
                (x) =>
                {
                    Completer(ref _bodyPartsData, JsonConvert.DeserializeObject<List<BodyPartDefinition>>(x));
                },
                OnFailed
                );

            new DataGetter<string, GetClothesDefinitionsResponse>(_network.GetClothesDefinitions,
                (x) =>
                {
                    Completer(ref _clothesData, JsonConvert.DeserializeObject<List<ClothDefinition>>(x));
                },
                OnFailed
                );

            new DataGetter<string, GetStaticObjectsDefinitionsResponse>(_network.GetObjectsDefinitions,
                (x) =>
                {
                    Completer(ref _staticObjectsData, JsonConvert.DeserializeObject<List<Static.StaticObjectDefinition>>(x));
                },
                OnFailed
                );

            // NPC definitions and object limits arrive already typed, while the interaction and
            // dance battle payloads are typed wrappers whose inner JSON strings are parsed later
            // in TryComplete.
            new DataGetter<List<Npc.NpcDefinition>, Npc.GetNpcDefinitionsResponse>(_network.GetNpcDefinitions,
                (x) =>
                {
                    Completer(ref _npcDefinitionsData, x);
                },
                OnFailed
                );

            new DataGetter<string, GiftDefinitionsResponse>(
                _network.GetGiftDefinitions,
                x =>
                {
                    Completer(ref _giftDefinitionsData,
                        JsonConvert.DeserializeObject<GiftDefinitionsResponse.GiftDefinitions>(x));
                    
                }, OnFailed
            );

            new DataGetter<GetInteractionsDefinitionsResponse.GetInteractionsDefinitionsResponseData, GetInteractionsDefinitionsResponse>(
                _network.GetInteractionsDefinitions,
                x =>
                {
                    Completer(ref _interactionsDefinitionsData, x);
                    
                }, OnFailed
            );

            new DataGetter<Dictionary<string, int>, GetObjectsLimitsResponse>(
                _network.GetObjectLimits,
                x =>
                {
                    Completer(ref _objectsLimits, x);
                }, OnFailed
            );
            
            new DataGetter<GetDanceBattleActionDefinitionsResponse.GetDanceBattleActionDefinitionsResponseData, GetDanceBattleActionDefinitionsResponse>(
                _network.GetDanceBattleActionDefinitions,
                x =>
                {
                    Completer(ref _danceBattleActionsDefinitionsData, x);
                }, OnFailed
            );
        }

        /// <summary>
        /// Generic over the field type so one helper serves all nine results; ref lets each lambda
        /// write straight into its field before the completion check runs.
        /// </summary>
        private void Completer<T>(ref T value, T result)
        {
            value = result;
            TryComplete();
        }

        /// <summary>
        /// Shared by every request, so the error does not say which download failed.
        /// </summary>
        void OnFailed()
        {
            ErrorInfo = new InitializeErrorInfo("InitializeDefinitionsTask is failed");
            InvokeFailed();
        }

        void TryComplete()
        {  
            // If a payload deserializes to null, the matching field stays null and these checks
            // keep the task waiting.
            if (_bodyPartsData == null)
            {
                return;
            }

            if (_clothesData == null)
            {
                return;
            }

            if (_npcDefinitionsData == null)
            {
                return;
            }

            if (_staticObjectsData == null)
            {
                return;
            }

            if (_giftDefinitionsData == null)
            {
                return;
            }

            if (_interactionsDefinitionsData == null)
            {
                return;
            }

            if (_collectionDefinitionsData == null)
            {
                return;
            }

            if (_danceBattleActionsDefinitionsData == null)
            {
                return;
            }

            if (_objectsLimits == null)
            {
                return;
            }

            // ToDictionary throws if two definitions share an id, so duplicate ids in any list
            // stop initialization with an exception.
            var bodyPartDefinitions = _bodyPartsData.ToDictionary(def => def.Id);
            var clothDefinitions = _clothesData.ToDictionary(def => def.Id);
            var staticObjectsDefinitions = _staticObjectsData.ToDictionary(def => def.Id);
            var npcDefinitions = _npcDefinitionsData.ToDictionary(def => def.Id, def => def);
            // Free and paid gifts are wrapped in their own definition types and kept in separate
            // dictionaries keyed by the wrapper's id.
            var freeGiftDefinitions = _giftDefinitionsData.Free.Select(rawDef => new FreeGiftDefinition(rawDef)).ToDictionary(def => def.Id, def => def);
            var paidGiftDefinitions = _giftDefinitionsData.Paid.Select(rawDef => new PaidGiftDefinition(rawDef)).ToDictionary(def => def.Id, def => def);
            var collectionsDefinitions = _collectionDefinitionsData.ToDictionary(def => def.Id);
            
            // Interaction definitions come as a JSON string inside the typed response and are
            // parsed here.
            var interactionsDefinitions = JsonConvert.DeserializeObject<List<InteractionDefinition>>(_interactionsDefinitionsData.Definitions);

            foreach (var interactionDefinition in interactionsDefinitions)
            {
                InteractionsSet interactionsSet;
                // A single interaction is matched to the first set whose Single id equals its id,
                // and a pair interaction to the first set whose Pair id does; any other relation
                // type throws and aborts initialization.
                switch (interactionDefinition.RelationType)
                {
                    case RelationType.Single:
                        interactionsSet = _interactionsDefinitionsData.InteractionSets.FirstOrDefault(j => j.Single == interactionDefinition.Id);
                        break;
                    case RelationType.Pair:
                        interactionsSet = _interactionsDefinitionsData.InteractionSets.FirstOrDefault(j => j.Pair == interactionDefinition.Id);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Definitions that belong to no set keep whatever SetId deserialization gave them.
                if(interactionsSet == null)
                {
                    continue;
                }

                interactionDefinition.SetId = interactionsSet.Id;
            }

            // Keyed only after SetId is assigned, so the dictionary holds the linked objects.
            var interactionDefinitions = interactionsDefinitions.ToDictionary(it => it.Id);

            var danceBattleActionDefinitionsData =
                JsonConvert.DeserializeObject<List<DanceBattleActionDefinition>>(
                    _danceBattleActionsDefinitionsData.Actions);

            // Accuracy intervals and multipliers are passed on as lists in the order the JSON
            // gives them, while actions are keyed by id.
            var danceBattleAccuracytDefinitionsData =
                JsonConvert.DeserializeObject<List<IntervalData>>(
                    _danceBattleActionsDefinitionsData.Accuracy);
            var danceBattleActionDefinitions = danceBattleActionDefinitionsData.ToDictionary(it => it.Id);
            
            var danceBattleMultiplierDefinitionsData =
                JsonConvert.DeserializeObject<List<MultiplierDefinition>>(
                    _danceBattleActionsDefinitionsData.Multi);
            
            // The object limits dictionary is passed through unchanged.
            _defs.Init(bodyPartDefinitions, clothDefinitions, staticObjectsDefinitions, npcDefinitions, freeGiftDefinitions, paidGiftDefinitions, interactionDefinitions, _objectsLimits, collectionsDefinitions, danceBattleActionDefinitions, danceBattleAccuracytDefinitionsData, danceBattleMultiplierDefinitionsData);
            
            DoComplete();
        }

        void DoComplete()
        {
            InvokeCompleted();
        }
    }
}
