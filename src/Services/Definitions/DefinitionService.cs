/*
 * Keeps the game's definition tables, keyed by string id, and answers lookups on them. Init stores
 * the given collections as they are, so every getter and enumerable property reads them directly
 * and hits a NullReferenceException if called before Init. Lookups for body parts, clothes, static
 * objects, NPCs and gifts throw an Exception naming the missing id. The other keyed lookups use
 * the dictionary indexer and throw KeyNotFoundException. Inject and Uninject pass the interaction
 * definitions into the dependency container and back out again.
 */
using System;
using System.Collections.Generic;
using DanceBattle;
using DanceBattle.DanceMachine;
using Gifts.Defs;
using Map.Objects.Static.Definitions;
using Npc;
using Services.CharactersInteractions;
using Services.CollectionsService;
using Skinning.BodyParts;
using Skinning.Clothes;
using Zenject;

namespace Services.Definitions
{
    public class DefinitionService
    {
        private Dictionary<string, BodyPartDefinition> _bodyParts;
        private Dictionary<string, ClothDefinition> _clothes;
        private Dictionary<string, StaticObjectDefinition> _staticObjects;
        private Dictionary<string, NpcDefinition> _npcDefinitions;
        private Dictionary<string, FreeGiftDefinition> _freeGifts;
        private Dictionary<string, PaidGiftDefinition> _paidGifts;
        private Dictionary<string, int> _objectsLimits;
        private Dictionary<string, CollectionDefinition> _collectionDefinitions;
        /// <summary>
        /// Set by Inject and cleared by Uninject, so a second Inject without an Uninject in between
        /// does nothing.
        /// </summary>
        private bool _interactionsInjected;
        private Dictionary<string, InteractionDefinition> _interactionDefinitionsData;
        private Dictionary<string, DanceBattleActionDefinition> _danceBattleActionsDefinitions;
        private List<IntervalData> _intervalData;
        private List<MultiplierDefinition> _multi; 

        public DefinitionService()
        {
           
        }

        /// <summary>
        /// Private wrapper over _interactionDefinitionsData. Init writes through it and the lookups
        /// read through it, while Inject and Uninject use the field itself, so all of them see the
        /// same dictionary.
        /// </summary>
        private Dictionary<string, InteractionDefinition> _interactionDefinitions
        {
            get { return _interactionDefinitionsData; }
            set { _interactionDefinitionsData = value; }
        }

        /// <summary>
        /// Keeps references to the passed collections rather than copies, so later changes the
        /// caller makes to them show up here. Calling Init again replaces all twelve but leaves
        /// _interactionsInjected as it was.
        /// </summary>
        public void Init(Dictionary<string, BodyPartDefinition> bodyParts,
            Dictionary<string, ClothDefinition> clothes, 
            Dictionary<string, StaticObjectDefinition> staticObjects, 
            Dictionary<string, NpcDefinition> npcDefinitions,
            Dictionary<string, FreeGiftDefinition> freeGifts,
            Dictionary<string, PaidGiftDefinition> paidGifts,
            Dictionary<string, InteractionDefinition> interactionDefinitions,
            Dictionary<string, int> objectsLimits,
            Dictionary<string, CollectionDefinition> collectionDefinitions,
            Dictionary<string, DanceBattleActionDefinition> danceBattleActionsDefinitions,
            List<IntervalData> intervalsData,
            List<MultiplierDefinition> multi)
        {
            _bodyParts = bodyParts;
            _clothes = clothes;
            _staticObjects = staticObjects;
            _npcDefinitions = npcDefinitions;
            _freeGifts = freeGifts;
            _paidGifts = paidGifts;
            _interactionDefinitions = interactionDefinitions;
            _objectsLimits = objectsLimits;
            _collectionDefinitions = collectionDefinitions;
            _danceBattleActionsDefinitions = danceBattleActionsDefinitions;
            _intervalData = intervalsData;
            _multi = multi;
        }

        /// <summary>
        /// Runs the container's injection on every interaction definition once. The flag is set
        /// only after the loop, so if injecting one value throws, the next call starts again from
        /// the first value.
        /// </summary>
        public void Inject(DiContainer diContainer)
        {
            if (_interactionsInjected) return;
            foreach (var item in _interactionDefinitionsData)
            {
                diContainer.Inject(item.Value);
            }
            _interactionsInjected = true;
        }
        
        /// <summary>
        /// Calls Uninject on each interaction definition and clears the flag, so a later Inject
        /// injects them all again. It runs even if Inject never has.
        /// </summary>
        public void Uninject()
        {
            foreach (var item in _interactionDefinitionsData)
            {
                item.Value.Uninject();
            }
            _interactionsInjected = false;
        }
        
        // BodyPart
        public IEnumerable<BodyPartDefinition> BodyPartDefinitions => _bodyParts.Values;
        
        /// <summary>
        /// Checking ContainsKey before using the indexer turns a missing id into an Exception whose
        /// message names it, for example "No such body part: 'hat'".
        /// </summary>
        public BodyPartDefinition GetBodyPart(string typeId)
        {
            if (!_bodyParts.ContainsKey(typeId)) throw new Exception(string.Format("No such body part: '{0}'", typeId));
            return _bodyParts[typeId];
        }
        
        // Cloth
        public IEnumerable<ClothDefinition> ClothesDefinitions => _clothes.Values;
        
        public ClothDefinition GetCloth(string typeId)
        {
            if (!_clothes.ContainsKey(typeId)) throw new Exception(string.Format("No such cloth: '{0}'", typeId));
            return _clothes[typeId];
        }

        /// <summary>
        /// Uses the indexer directly, so an unknown object type throws KeyNotFoundException instead
        /// of yielding zero.
        /// </summary>
        public int GetObjectTypeLimits(string objectType)
        {
            return _objectsLimits[objectType];
        }
        // StaticObject
        public IEnumerable<StaticObjectDefinition> Staticobjects => _staticObjects.Values;
        
        public StaticObjectDefinition GetStaticObject(string typeId)
        {
            if (!_staticObjects.ContainsKey(typeId)) throw new Exception(string.Format("No such static object: '{0}'", typeId));
            return _staticObjects[typeId];
        }

        // Npc
        public NpcDefinition GetNpc(string id)
        {
            // TryGetValue finds the entry in one lookup instead of the ContainsKey-then-indexer
            // pair used by the other getters.
            NpcDefinition npc;
            if (!_npcDefinitions.TryGetValue(id, out npc))
            {
                throw new Exception(string.Format("No such NPC object: '{0}'", id));
            }

            return npc;
        }

        // FreeGift
        public FreeGiftDefinition GetFreeGift(string id)
        {
            if (!_freeGifts.ContainsKey(id)) throw new Exception(string.Format("No such free gift: '{0}'", id));
            return _freeGifts[id];
        }
        
        public IEnumerable<FreeGiftDefinition> GetFreeGifts()
        {
            return _freeGifts.Values;
        }
        
        // PaidGift
        public PaidGiftDefinition GetPaidGift(string id)
        {
            if (!_paidGifts.ContainsKey(id)) throw new Exception(string.Format("No such paid gift: '{0}'", id));
            return _paidGifts[id];
        }
        
        public IEnumerable<PaidGiftDefinition> GetPaidGifts()
        {
            return _paidGifts.Values;
        }
        
        // Interactions
        public IEnumerable<InteractionDefinition> InteractionDefinitions => _interactionDefinitions.Values;
        
        /// <summary>
        /// No existence check here, so a missing id throws KeyNotFoundException from the indexer.
        /// </summary>
        public InteractionDefinition GetInteractionDefinition(string id)
        {
            var interactionDef = _interactionDefinitions[id]; 
            return  interactionDef;
        }
        
        // Collections        
        public IEnumerable<CollectionDefinition> GetCollectionDefinitions => _collectionDefinitions.Values;

        public CollectionDefinition GetCollection(string id)
        {
            var collecrtionDef = _collectionDefinitions[id];
            return collecrtionDef;
        }

        public IEnumerable<DanceBattleActionDefinition> DanceBattleActionsDefinitions => _danceBattleActionsDefinitions.Values;

        /// <summary>
        /// Returns the same list object as IntervalDatas, so assigning IntervalDatas changes what
        /// this returns afterwards.
        /// </summary>
        public List<IntervalData> GetAccuracyConfig()
        {
            return _intervalData;
        }
        public DanceBattleActionDefinition GetDanceBattleActionDefinition(string id)
        {
            return _danceBattleActionsDefinitions[id];
        }

        public List<IntervalData> IntervalDatas
        {
            get { return _intervalData;  }
            set { _intervalData = value; }
        }

        public List<MultiplierDefinition> Multi => _multi;

    }
}
