/*
 * Builds everything shown for a visited location in stages. It first waits for the location data
 * future, then starts two child futures, one for static objects and one for player characters, and
 * finishes only when both are done. NPC and floor view models are made from the location data
 * itself and bundled with the rest into a LocationContent. At every stage, results that are
 * already available are used at once, while later ones are waited for through Completed and
 * Cancelled. A cancellation at any stage cancels the whole future.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map;
using Map.Objects.Characters;
using Map.Objects.Static;
using Npc;
using Services.Definitions;
using Services.Network.Responses;
using Utils;
using Utils.Network;
using Zenject;

namespace Services.Location
{
    public class LocationContentFuture : IFuture<LocationContentFuture.LocationContent>
    {
        /// <summary>
        /// Zenject fills these fields by field injection, not through the constructor; they are
        /// used only when NPC and floor view models are built in DoComplete.
        /// </summary>
        [Inject]
        private DefinitionService _definitionService;
        [Inject]
        private FloorViewModel.Factory _floorViewModelFactory;
        
        /// <summary>
        /// Takes the ids of characters whose states should be loaded and returns a loader for them;
        /// it is passed unchanged to CharacterModelsFuture.
        /// </summary>
        private readonly Func<IEnumerable<int>, UrlLoader<GetCharacterStateResponse>> _characterStatesLoaderProvider;
        private readonly StaticObjectModel.Factory                                            _staticObjectModelFactory;
        private readonly CharacterViewModelFactory _characterViewModelViewModelModelFactory;
        /// <summary>
        /// Character entries with this id are dropped before their models are requested; for
        /// example, with 42 every entry whose id is 42 is filtered out.
        /// </summary>
        private readonly int                                                                  _characterIdToIgnore;
        private readonly Action<GetCharacterStateResponse.CharacterState> _statsHack;

        /// <summary>
        /// These are set only when completion has to wait for a child future, so that TryComplete
        /// and DoCancel can reach them later; they stay null if DoProceed finished or failed
        /// synchronously.
        /// </summary>
        private VisitLocationResponse.VisitLocationData        _locationData;
        private IFuture<IEnumerable<StaticObjectModel>>        _objectsFuture;
        private IFuture<IEnumerable<ACharacterViewModel>> _charactersFuture;


        /// <summary>
        /// Each event starts with a no-op handler so it can be raised without a null check.
        /// </summary>
        public event Action<IFuture<LocationContent>> Completed = a => { };

        public event Action<IFuture<LocationContent>> Cancelled = a => { };

        
        public bool IsCompleted { get; private set; }

        public bool IsCancelled { get; private set; }

        
        public LocationContent Result { get; private set; }


        /// <summary>
        /// Completion or cancellation can already happen before the constructor returns, so callers
        /// should check IsCompleted and IsCancelled as well as subscribing.
        /// </summary>
        public LocationContentFuture(IFuture<VisitLocationResponse.VisitLocationData> locationDataFuture,
                                     Func<IEnumerable<int>, UrlLoader<GetCharacterStateResponse>> characterStatesLoaderProvider,
                                     StaticObjectModel.Factory staticObjectModelFactory,
                                     CharacterViewModelFactory characterViewModelViewModelModelFactory,
                                     int characterIdToIgnore,
                                     Action<GetCharacterStateResponse.CharacterState> statsHack)
        {
            _characterStatesLoaderProvider = characterStatesLoaderProvider;
            _staticObjectModelFactory = staticObjectModelFactory;
            _characterViewModelViewModelModelFactory = characterViewModelViewModelModelFactory;
            _characterIdToIgnore = characterIdToIgnore;
            _statsHack = statsHack;
            
            if (locationDataFuture.IsCancelled)
            {
                DoCancel("instant location data fail");
                return;
            }
            
            if (locationDataFuture.IsCompleted)
            {
                DoProceed(locationDataFuture.Result);
            }
            else
            {
                locationDataFuture.Completed += OnFutureCompleted;
                locationDataFuture.Cancelled += OnFutureCancelled;
            }
        }


        /// <summary>
        /// Both handlers are removed whichever one fires, so the data future keeps no reference to
        /// this object afterwards.
        /// </summary>
        private void OnFutureCompleted(IFuture<VisitLocationResponse.VisitLocationData> future)
        {
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;
            
            DoProceed(future.Result);
        }

        private void OnFutureCancelled(IFuture<VisitLocationResponse.VisitLocationData> future)
        {
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;
            
            DoCancel("location data fail");
        }

        
        private void DoProceed(VisitLocationResponse.VisitLocationData data)
        {
            // The Where is deferred, so the id filter runs whenever CharacterModelsFuture
            // enumerates the sequence.
            var objectsFuture = new StaticObjectModelsFuture(data.objects, _staticObjectModelFactory);
            var charactersFuture = new CharacterModelsFuture(data
                                                                 .characters
                                                                 .Where(x => x.id != _characterIdToIgnore), 
                                                             _characterStatesLoaderProvider, 
                                                             _characterViewModelViewModelModelFactory,
                                                             _statsHack);
            
            // A child that is already cancelled fails the whole content at once; the child fields
            // are still null at this point, so DoCancel has nothing to unsubscribe.
            if (objectsFuture.IsCancelled || charactersFuture.IsCancelled)
            {
                DoCancel("location content instant fail");
            }
            else if (objectsFuture.IsCompleted && charactersFuture.IsCompleted)
            {
                DoComplete(data, objectsFuture.Result, charactersFuture.Result);
            }
            else
            {
                // Only children that are still pending get handlers; a child that has already
                // completed is picked up by TryComplete through the stored fields.
                if (!objectsFuture.IsCompleted)
                {
                    objectsFuture.Completed += OnObjectsCompleted;
                    objectsFuture.Cancelled += OnObjectsCancelled;
                }
                
                if (!charactersFuture.IsCompleted)
                {
                    charactersFuture.Completed += OnCharactersCompleted;
                    charactersFuture.Cancelled += OnCharactersCancelled;
                }

                _locationData = data;
                _objectsFuture = objectsFuture;
                _charactersFuture = charactersFuture;
            }
        }

        private void OnObjectsCompleted(IFuture<IEnumerable<StaticObjectModel>> future)
        {
            future.Completed -= OnObjectsCompleted;
            future.Cancelled -= OnObjectsCancelled;
            
            TryComplete();
        }

        /// <summary>
        /// Cancelling here also removes the handlers from the characters future, so a later failure
        /// there cannot call DoCancel a second time.
        /// </summary>
        private void OnObjectsCancelled(IFuture<IEnumerable<StaticObjectModel>> future)
        {
            future.Completed -= OnObjectsCompleted;
            future.Cancelled -= OnObjectsCancelled;
            
            DoCancel("objects fail");
        }

        private void OnCharactersCompleted(IFuture<IEnumerable<ACharacterViewModel>> future)
        {
            future.Completed -= OnCharactersCompleted;
            future.Cancelled -= OnCharactersCancelled;
            
            TryComplete();
        }

        private void OnCharactersCancelled(IFuture<IEnumerable<ACharacterViewModel>> future)
        {
            future.Completed -= OnCharactersCompleted;
            future.Cancelled -= OnCharactersCancelled;
            
            DoCancel("characters fail");
        }
        
        /// <summary>
        /// Each child's completion handler calls this method, and it returns early until both
        /// children are done. As a result, only the later of the two handlers reaches DoComplete.
        /// </summary>
        private void TryComplete()
        {
            if (!(_objectsFuture.IsCompleted && _charactersFuture.IsCompleted))
            {
                return;
            }
            
            DoComplete(_locationData, _objectsFuture.Result, _charactersFuture.Result);
        }

        private void DoComplete(VisitLocationResponse.VisitLocationData location,
                                IEnumerable<StaticObjectModel> objects,
                                IEnumerable<ACharacterViewModel> characters)
        {
            // NPCs come from the location's npc list, not from the character futures. Each entry's
            // definition is looked up, and the state whose Id matches the entry's State supplies
            // clothes and body parts as look-part records. First throws if there is no such state.
            // Because Select is deferred, this work and the floor creation below run each time the
            // sequences are enumerated.
            var npcs = location.npc.Select(i =>
            {
                var npc = _definitionService.GetNpc(i.DefId);
                var state = npc.States.First(j => j.Id == i.State);
                var cl = state.Clothes.Select(k => new GetCharacterStateResponse.CharacterLookPartState
                {
                    item_id = k.Id,
                    pattern_id = k.Pattern
                });
                var bo = state.BodyParts.Select(k => new GetCharacterStateResponse.CharacterLookPartState
                {
                    item_id = k.Id,
                    pattern_id = k.Pattern
                });
                
                var data = new CharacterViewModelFactory.VisualizationData(cl, bo, i.Position, npc.Gender);
                // The second argument is the negated list position; for example, entries 0, 1 and
                // 2 get 0, -1 and -2.
                return _characterViewModelViewModelModelFactory.Create<NpcViewModel>(data, -location.npc.IndexOf(i), i.DefId, i.State);
            });
            
            Result = new LocationContent(location,
                                         objects,
                                         characters.Concat(npcs),
                                         location.floors.Select(it => _floorViewModelFactory.Create(it)));
            // IsCompleted is set before Completed is raised, so handlers that check it see the
            // finished state.
            IsCompleted = true;
            Completed(this);
        }
        
        /// <summary>
        /// Any child handlers are removed before Cancelled is raised, so no later child event can
        /// reach this object. The data future is left alone because its handlers are already gone
        /// whenever this runs.
        /// </summary>
        private void DoCancel(string message)
        {
            UnityEngine.Debug.LogError(string.Format("[CharacterModlesFuture] Failed to create character models: {0}", message));
            
            if (_objectsFuture != null)
            {
                _objectsFuture.Completed -= OnObjectsCompleted;
                _objectsFuture.Cancelled -= OnObjectsCancelled;
            }

            if (_charactersFuture != null)
            {
                _charactersFuture.Completed -= OnCharactersCompleted;
                _charactersFuture.Cancelled -= OnCharactersCancelled;
            }
            
            IsCancelled = true;
            Cancelled(this);
        }

        /// <summary>
        /// Holds the finished result. Its properties are set only by the constructor, and the
        /// sequences are stored as given.
        /// </summary>
        public class LocationContent
        {
            public VisitLocationResponse.VisitLocationData Location { get; private set; }

            public IEnumerable<StaticObjectModel> Objects { get; private set; }

            public IEnumerable<ACharacterViewModel> Characters { get; private set; }

            public IEnumerable<FloorViewModel> Floors { get; private set; }


            public LocationContent(VisitLocationResponse.VisitLocationData location,
                                   IEnumerable<StaticObjectModel> objects,
                                   IEnumerable<ACharacterViewModel> characters,
                                   IEnumerable<FloorViewModel> floors)
            {
                Location = location;
                Objects = objects;
                Characters = characters;
                Floors = floors;
            }
        }
    }
}
