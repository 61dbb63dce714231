/*
 * Models a map character's movement, facing and appearance for its view. SetTargetPosition asks
 * the obstacle map for a path and turns it into a DOTween sequence. The sequence steps the
 * position cell by cell, reporting each entered cell to the relocation manager and updating
 * Direction before each step. IsWalking and TargetGridPosition track the walk, and a finished
 * obstacle relocation or a starting location load interrupts it. Changes to Clothes or Body start
 * a new skin request, whose result, immediate or deferred, lands in DisplayData and
 * DisplayDataChanged. OnPostInject wires all subscriptions, and Destroy undoes the external ones
 * and stops pending work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Map.Obstacles;
using Map.Objects.Characters.Directions;
using Services.Location;
using Services.Skinning;
using Skinning;
using Skinning.BodyParts;
using Skinning.Clothes;
using UnityEngine;
using Utils;
using Zenject;

namespace Map.Objects.Characters
{
    public abstract class ACharacterViewModel : MapObjectModel, ILookUpProvider
    {
        /// <summary>
        /// Raised by InvokeAnimation with an animation id and an iteration count; the empty default
        /// handlers let these events be invoked without null checks.
        /// </summary>
        public event Action<string, int> AnimationRequired = (a, b) => { };
        public event Action StopAnimationRequired = ()   => { };
        public event Action ReachedPosition     = ()     => { };

        [Inject] private DefaultMonoBehaviour     _defaultMonoBehaviour;
        [Inject] protected IObstacleMapModel      ObstacleMap;
        [Inject] protected MapModel               MapModel;
        [Inject] private   LocationService        _location;
        [Inject] private   ObstacleRelocationManager _obstacleRelocationManager;
        [Inject] private SkinService _skinService;

        public CharacterClothesViewModel Clothes { get; private set; }
        public BodyPartsViewModel        Body    { get; private set; }
        public CharacterGender Gender { get; private set; }
        public CharacterDisplayData DisplayData { get; private set; }
        public CharacterDisplayDataFuture DataFuture { get; private set; }

        /// <summary>
        /// The cell the current or last walk aims at; StopWalking overwrites it with the cell under
        /// the character, so it is not always the last requested target.
        /// </summary>
        public ObservedValue<Vector2Int> TargetGridPosition = new ObservedValue<Vector2Int>();

        protected ACharacterViewModel(int id, CharacterGender characterGender) : base(id)
        {
            Clothes = new CharacterClothesViewModel();
            Body    = new BodyPartsViewModel();
            IsWalking = new ObservedValue<bool>();
            Gender = characterGender;
            // Initial facing until a walk sets another.
            _direction = CharacterDirection.SW;
        }

        public abstract void AnimationComplete();
        public abstract IEnumerable<string> IdleAnimations { get; }

        protected void InvokeAnimation(string id, int iterations)
        {
            AnimationRequired.Invoke(id, iterations);
        }

        protected void StopAnimation()
        {
            StopAnimationRequired.Invoke();
        }

        /// <summary>
        /// Step time is scaled by 1.41 for W, E, N and S, which GetDirection returns only when both
        /// grid coordinates change in one step; e.g. a step from (3,3) to (4,4) gives S, so it
        /// lasts 0.25 * 1.41 = 0.3525 s instead of 0.25 s.
        /// </summary>
        private static float GetStepTimeMultiplier(CharacterDirection direction) => direction == CharacterDirection.W || direction == CharacterDirection.E || direction == CharacterDirection.N || direction == CharacterDirection.S
            ? 1.41f
            : 1f;

        public event Action DirectionChanged = () => { };
        private CharacterDirection _direction;

        public CharacterDirection Direction
        {
            get { return _direction; }
            set
            {
                // Setting the same direction raises nothing, so the per-step callbacks of a
                // straight walk notify only on turns.
                if (value == _direction)
                    return;
                _direction = value;
                DirectionChanged.Invoke();
            }
        }

        /// <summary>
        /// Subscriptions need the injected services, so they happen here rather than in the
        /// constructor; the final UpdateDisplayData builds the initial display data from whatever
        /// Body and Clothes hold at that point.
        /// </summary>
        protected override void OnPostInject()
        {
            _obstacleRelocationManager.RelocationFinished += ObstacleMapOnRelocationFinished;
            _location.LocationStartedLoading              += LocationOnLocationStartedLoading;

            Clothes.ItemApplied    += OnClothApplied;
            Clothes.ItemRemoved    += OnClothRemoved;
            Clothes.AllItemsReplaced += OnAllClothesReplaced;

            Body.ItemApplied      += OnBodyPartApplied;
            Body.ItemRemoved      += OnBodyPartReset;
            Body.AllItemsReplaced += OnAllBodyPartsReplaced;
            
            UpdateDisplayData();
        }

        private void LocationOnLocationStartedLoading()
        {
            // Halts any walk in progress when a location begins to load.
            StopWalking();
        }

        #region Walking

        public ObservedValue<bool> IsWalking { get; private set; }
        private          Sequence _sequence;

        public void StopWalking()
        {
            if (!IsWalking.Value)
                return;
            // Snaps the target to the floored current position, so a later SetTargetPosition
            // toward the old target is not skipped as a duplicate.
            IsWalking.Value           = false;
            TargetGridPosition.Value = Vector2Int.FloorToInt(GetPosition());
            _sequence.Kill();
        }

        private Coroutine _unlockCoroutine;
        private bool _movementLocked;

        /// <summary>
        /// Setting true starts a 15 second coroutine on the injected MonoBehaviour that clears the
        /// lock; every set cancels any pending coroutine first, so re-locking restarts the 15
        /// seconds and unlocking early leaves none behind.
        /// </summary>
        protected bool MovementLocked
        {
            get => _movementLocked;
            set
            {
                _movementLocked = value;
                if (_unlockCoroutine != null)
                {
                    _defaultMonoBehaviour.StopCoroutine(_unlockCoroutine);
                    _unlockCoroutine = null;
                }

                if (_movementLocked)
                    _unlockCoroutine = _defaultMonoBehaviour.StartCoroutine(UnlockingCoroutine());
            }
        }

        /// <summary>
        /// Writes the field rather than the property, so clearing the lock neither stops nor starts
        /// a coroutine.
        /// </summary>
        private System.Collections.IEnumerator UnlockingCoroutine()
        {
            yield return new WaitForSeconds(15f);
            _movementLocked = false;
            _unlockCoroutine = null;
        }

        /// <summary>
        /// Ignored while movement is locked, when the target is the current cell or the cell
        /// already targeted, or when no path exists; in that last case TargetGridPosition keeps its
        /// old value.
        /// </summary>
        public void SetTargetPosition(int targetGridX, int targetGridY)
        {
            if(MovementLocked)
            {
                return;
            }
            
            // The start cell is the iso position truncated toward zero by the int cast, e.g. (4.7,
            // 2.2) starts from (4, 2).
            var worldStartX = (int) IsoX;
            var worldStartY = (int) IsoY;

            if (targetGridX == worldStartX && targetGridY == worldStartY)
                return;
            
            if(TargetGridPosition != null && targetGridX == TargetGridPosition.Value.x && targetGridY == TargetGridPosition.Value.y)
                return;

            var path = ObstacleMap.FindPath(worldStartX, worldStartY, targetGridX, targetGridY);

            if (path == null)
                return;
            
            TargetGridPosition.Value = new Vector2Int(targetGridX,targetGridY);

            // A walk in progress is dropped, and the new one starts from the current truncated
            // position.
            KillCurrentSequence();

            var currentX = worldStartX;
            var currentY = worldStartY;
            _sequence = DOTween.Sequence();
            IsWalking.Value           = true;


            // Each path point adds a callback, then a linear tween from the previous point; the
            // callback registers the character in the cell it is entering and turns it before the
            // tween moves it. Directions are computed here, while building, from consecutive
            // points.
            foreach (var point in path)
            {
                var nextX = point.X;
                var nextY = point.Y;

                var nextPoint = new Vector3(nextX, nextY, 0);
                var direction = GetDirection(currentX, currentY, point.X, point.Y);

                var stepTimeMultiplier = 0.25f * GetStepTimeMultiplier(direction);

                var tween = DOTween.To(GetPosition, SetPosition, nextPoint, stepTimeMultiplier)
                                   .SetEase(Ease.Linear);

                var nextGridPointInt = new Vector2Int(point.X, point.Y);
                _sequence.AppendCallback(() =>
                {
                    _obstacleRelocationManager.SetCharacter(nextGridPointInt,Id);
                    Direction = direction;
                });
                _sequence.Append(tween);

                currentX = point.X;
                currentY = point.Y;
            }

            // Runs after the last tween to end the walk; with an empty path the sequence holds
            // only this callback.
            _sequence.AppendCallback(() =>
            {
                IsWalking.Value = false;
                ReachedPosition.Invoke();
            });
        }


        /// <summary>
        /// When obstacles are relocated mid-walk, the walk restarts with a fresh path toward the
        /// same target, but only if that cell is still free of map objects.
        /// </summary>
        private void ObstacleMapOnRelocationFinished()
        {
            if (!IsWalking.Value)
                return;
            // Read before StopWalking, which replaces TargetGridPosition with the current cell;
            // that replacement also lets the following SetTargetPosition pass its same-target
            // check.
            var target = TargetGridPosition.Value;
            StopWalking();
            if (ObstacleMap.IsCellFree(target.x, target.y, ObstacleMask.MapObject))
            {
                SetTargetPosition(target.x, target.y);
            }
        }

        #endregion

        public void Destroy()
        {
            // The subclass cleans up first; the character then leaves the relocation manager,
            // drops the external subscriptions and stops any pending unlock coroutine and running
            // walk.
            OnDestroy();
            
            _obstacleRelocationManager.RemoveCharacter(Id);
            _obstacleRelocationManager.RelocationFinished -= ObstacleMapOnRelocationFinished;
            _location.LocationStartedLoading              -= LocationOnLocationStartedLoading;
            
            if (_unlockCoroutine != null)
            {
                _defaultMonoBehaviour.StopCoroutine(_unlockCoroutine);
            }
            KillCurrentSequence();
        }

        private void KillCurrentSequence()
        {
            if (_sequence != null)
            {
                _sequence.Kill();
                _sequence = null;
            }
        }

        /// <summary>
        /// Maps a one-cell step to a facing: equal x gives NE when y falls and SW otherwise,
        /// including no movement; decreasing x gives NW, N or W and increasing x gives SE, E or S,
        /// for equal, falling or rising y.
        /// </summary>
        protected CharacterDirection GetDirection(int prevX, int prevY, int nextX, int nextY)
        {
            if (prevX == nextX)
            {
                if (prevY > nextY)
                    return CharacterDirection.NE;
                else
                    return CharacterDirection.SW;
            }
            else if (prevX > nextX)
            {
                if (prevY == nextY)
                    return CharacterDirection.NW;
                else if (prevY > nextY)
                    return CharacterDirection.N;
                else if (prevY < nextY)
                    return CharacterDirection.W;
            }
            else if (prevX < nextX)
            {
                if (prevY == nextY)
                    return CharacterDirection.SE;
                else if (prevY > nextY)
                    return CharacterDirection.E;
                else if (prevY < nextY)
                    return CharacterDirection.S;
            }

            // Every combination returns above; the throw only lets all paths end in a return or
            // throw.
            throw new Exception("This assertion should never be reached");
        }

        /// <summary>
        /// Each of these handlers ignores its argument and rebuilds the display data from the full
        /// Body and Clothes contents.
        /// </summary>
        private void OnClothApplied(ClothModel clothModel)
        {
            UpdateDisplayData();
        }

        private void OnClothRemoved(ClothModel clothModel)
        {
            UpdateDisplayData();
        }

        private void OnAllClothesReplaced()
        {
            UpdateDisplayData();
        }

        private void OnBodyPartApplied(BodyPartModel bodyPartModel)
        {
            UpdateDisplayData();
        }

        private void OnBodyPartReset(BodyPartModel bodyPartModel)
        {
            UpdateDisplayData();
        }

        private void OnAllBodyPartsReplaced()
        {
            UpdateDisplayData();
        }

        public event Action<CharacterDisplayData> DisplayDataChanged = (a) => { };

        /// <summary>
        /// Requests display data for the gender, body parts and clothes, in that order, and
        /// publishes it through DisplayData and DisplayDataChanged; null means the skin could not
        /// be loaded.
        /// </summary>
        private void UpdateDisplayData()
        {
            // Detaches from the previous request, so a late result for outdated parts cannot
            // overwrite the newer one.
            if (DataFuture != null)
            {
                DataFuture.Completed -= OnSkinSetComplete;
                DataFuture.Cancelled -= OnSkinSetCancel;
            }

            DataFuture = _skinService.GetDisplayData(
                             Gender,
                             Body.GetAll().Select(it => (ILookupPart) it)
                                 .Concat(Clothes.GetAll()
                                                .Select(it => (ILookupPart) it)));

            // A future that has already finished is handled synchronously without subscribing, so
            // the change is reported once.
            if (DataFuture.IsCancelled)
            {
                Debug.LogError($"[CharacterViewModel] Skin loading failed for character {Id}");
                DisplayData = null;
                DisplayDataChanged(null);
                return;
            }

            if (DataFuture.IsCompleted)
            {
                DisplayData = DataFuture.Result;
                DisplayDataChanged(DisplayData);
                return;
            }

            // Otherwise the outcome arrives later through the handlers below, which detach
            // themselves before publishing.
            DataFuture.Completed += OnSkinSetComplete;
            DataFuture.Cancelled += OnSkinSetCancel;
        }

        private void OnSkinSetComplete(IFuture<CharacterDisplayData> future)
        {
            future.Completed -= OnSkinSetComplete;
            future.Cancelled -= OnSkinSetCancel;
            DisplayData       = future.Result;
            DisplayDataChanged(DisplayData);
        }

        private void OnSkinSetCancel(IFuture<CharacterDisplayData> future)
        {
            future.Completed -= OnSkinSetComplete;
            future.Cancelled -= OnSkinSetCancel;
            Debug.LogError($"[CharacterViewModel] Skin loading failed for character {Id}");
            DisplayData = null;
            DisplayDataChanged(null);
        }

        protected abstract void OnDestroy();
    }
}
