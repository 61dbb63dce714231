/*
 * Base for player characters that handles interactions between characters. When this character
 * creates an interaction that needs no close-up, it starts at once. Otherwise the character
 * follows the acceptor, aiming for a free cell within the interaction distance of the acceptor's
 * destination. It re-aims whenever that destination changes and starts the interaction once both
 * have stopped or it is already in range. StopFollowing clears the follow state on start, expiry,
 * removal of the followed avatar or destruction. Started and rejected interactions turn the
 * character toward the other one and play its animation, which may lock movement until
 * AnimationComplete.
 */
using System.Collections.Generic;
using Map.Obstacles;
using Services.CharactersInteractions;
using UnityEngine;
using Zenject;

namespace Map.Objects.Characters
{
    public abstract class PlayerCharacterViewModel : ACharacterViewModel
    {
        [Inject] private InteractionsHandlingService _interactionsHandlingService;
        /// <summary>
        /// Set together with FollowedCharacter and _pendingInteractionData in FollowThisBastard and
        /// cleared together in StopFollowing.
        /// </summary>
        protected bool IsFollowing;
        /// <summary>
        /// True only during the SetTargetPosition call in GoToCharacter, so target-change handlers
        /// can tell follow moves from other moves.
        /// </summary>
        protected bool SetPositionByFollowing;
        private InteractionsHandlingService.InteractionData _pendingInteractionData;
        protected PlayerCharacterViewModel FollowedCharacter;

        /// <summary>
        /// Fixed idle animation names returned by IdleAnimations for every player character.
        /// </summary>
        private readonly IEnumerable<string> _idleAnimations = new List<string>
        {
            "idle_shake_the_dust",
            "idle_shifted_pose_1",
            "idle_shifted_pose_2",
            "idle_touch_face",
            "idle_view_phone",
            "idle_consult_a_watch",
            "idle_browse_shoes"
        };

        protected PlayerCharacterViewModel(int id, CharacterGender characterGender) : base(id, characterGender)
        {
        }

        public override IEnumerable<string> IdleAnimations => _idleAnimations;

        protected override void OnPostInject()
        {
            base.OnPostInject();
            Subscribe();
        }

        /// <summary>
        /// The follow is dropped first so its handlers on the followed character are removed along
        /// with this character's own.
        /// </summary>
        protected override void OnDestroy()
        {
            if (IsFollowing)
            {
                StopFollowing();
            }

            Unsubscribe();
        }

        private void Subscribe()
        {
            _interactionsHandlingService.InteractionRejected += OnInteractionInteractionRejected;
            _interactionsHandlingService.InteractionStarted += OnInteractionStarted;
            _interactionsHandlingService.InteractionCreated += OnInteractionCreated;
            _interactionsHandlingService.InteractionExpired += OnInteractionExpired;

            TargetGridPosition.Changed += OnTargetPositionSet;
            MapModel.AvatarRemoved += MapModelOnAvatarRemoved;
            ReachedPosition += OnReachedPosition;
        }

        /// <summary>
        /// Virtual so subclasses can remove their own handlers and then call this.
        /// </summary>
        public virtual void Unsubscribe()
        {
            _interactionsHandlingService.InteractionRejected -= OnInteractionInteractionRejected;
            _interactionsHandlingService.InteractionStarted -= OnInteractionStarted;
            _interactionsHandlingService.InteractionCreated -= OnInteractionCreated;
            _interactionsHandlingService.InteractionExpired -= OnInteractionExpired;

            TargetGridPosition.Changed -= OnTargetPositionSet;
            MapModel.AvatarRemoved -= MapModelOnAvatarRemoved;
            ReachedPosition -= OnReachedPosition;
        }

        /// <summary>
        /// Any new target cancels a running interaction animation, so walking away interrupts it.
        /// </summary>
        private void OnTargetPositionSet(Vector2Int obj)
        {
            if (IsInteracting)
            {
                StopAnimation();
                IsInteracting = false;
            }
        }

        /// <summary>
        /// Only the initiator reacts; the acceptor acts on InteractionStarted or
        /// InteractionRejected.
        /// </summary>
        private void OnInteractionCreated(InteractionsHandlingService.InteractionData interactionData)
        {
            if (interactionData.InitiatorId != Id)
            {
                return;
            }

            if (!interactionData.InteractionDefinition.ShouldCloseUp)
            {
                _interactionsHandlingService.Start(interactionData);
                return;
            }

            FollowThisBastard(interactionData);
        }

        private void MapModelOnAvatarRemoved(ACharacterViewModel aCharacterViewModel)
        {
            if (FollowedCharacter == aCharacterViewModel)
            {
                StopFollowing();
            }
        }

        private void OnInteractionExpired(InteractionsHandlingService.InteractionData interactionData)
        {
            if (IsFollowing && interactionData.Aid == _pendingInteractionData.Aid)
            {
                StopFollowing();
            }
        }

        private void FollowThisBastard(InteractionsHandlingService.InteractionData interactionData)
        {
            // An earlier follow is dropped so its handlers on the old target are detached before
            // new ones are attached.
            if (IsFollowing)
            {
                StopFollowing();
            }

            // The acceptor must be a PlayerCharacterViewModel, otherwise the cast throws.
            var targetPlayer = (PlayerCharacterViewModel)MapModel.GetCharacterById(interactionData.AcceptorId);

            // Walks the follow chain starting at the target. If any link already follows this
            // character, following back would form a cycle, so it returns without following or
            // starting the interaction. For example, if B follows A, then A does not follow B.
            for (var it = targetPlayer; it != null; it = it.FollowedCharacter)
            {
                if (it.FollowedCharacter == this)
                {
                    return;
                }
            }

            // All follow state must be set before GoToCharacter, because an acceptor already in
            // range makes it start at once and call StopFollowing, which reads FollowedCharacter.
            _pendingInteractionData = interactionData;
            FollowedCharacter = targetPlayer;
            FollowedCharacter.TargetGridPosition.Changed += FollowedCharacterOnTargetPositionSet;
            FollowedCharacter.ReachedPosition += FollowedCharacterOnReachedPosition;
            IsFollowing = true;
            GoToCharacter(interactionData.AcceptorId, interactionData.InteractionDefinition.Distance,
                interactionData.InteractionDefinition.AllowDiagonal);
        }

        /// <summary>
        /// Re-aims every time the followed character picks a new destination.
        /// </summary>
        private void FollowedCharacterOnTargetPositionSet(Vector2Int vector2Int)
        {
            GoToCharacter(_pendingInteractionData.AcceptorId,
                _pendingInteractionData.InteractionDefinition.Distance,
                _pendingInteractionData.InteractionDefinition.AllowDiagonal);
        }

        /// <summary>
        /// Starts only if this character has also stopped. Otherwise OnReachedPosition starts the
        /// interaction when this one arrives.
        /// </summary>
        private void FollowedCharacterOnReachedPosition()
        {
            if (!IsWalking.Value)
            {
                _interactionsHandlingService.Start(_pendingInteractionData);
                StopFollowing();
            }
        }

        /// <summary>
        /// Requires an active follow, since it dereferences FollowedCharacter.
        /// </summary>
        protected void StopFollowing()
        {
            FollowedCharacter.ReachedPosition -= FollowedCharacterOnReachedPosition;
            FollowedCharacter.TargetGridPosition.Changed -= FollowedCharacterOnTargetPositionSet;
            IsFollowing = false;
            FollowedCharacter = null;
            _pendingInteractionData = null;
            StopWalking();
        }

        /// <summary>
        /// Mirrors FollowedCharacterOnReachedPosition: whichever of the two stops last starts the
        /// interaction.
        /// </summary>
        private void OnReachedPosition()
        {
            if (!IsFollowing)
            {
                return;
            }

            if (!FollowedCharacter.IsWalking.Value)
            {
                _interactionsHandlingService.Start(_pendingInteractionData);
                StopFollowing();
            }
        }

        /// <summary>
        /// Aims at the target's destination cell rather than its current position. It asks the
        /// obstacle map for the nearest free cell within distance of that cell, relative to this
        /// character's cell. If that cell is the current one the character is already in range, so
        /// the interaction starts immediately.
        /// </summary>
        private void GoToCharacter(int characterId, int distance, bool allowDiagonal)
        {
            var target = MapModel.GetCharacterById(characterId);

            var targetCell = Vector2Int.FloorToInt(target.TargetGridPosition.Value);
            var currentCell = Vector2Int.FloorToInt(GetPosition());

            var r = ObstacleMap.GetNearestFreeCellInRadius(targetCell, ObstacleMask.AwatarPath, distance,
                currentCell, allowDiagonal);

            if (r == currentCell)
            {
                _interactionsHandlingService.Start(_pendingInteractionData);
                StopFollowing();
                return;
            }

            // The flag is raised only around SetTargetPosition, so handlers that run during that
            // call see this move as a follow step.
            SetPositionByFollowing = true;
            SetTargetPosition(r.x, r.y);
            SetPositionByFollowing = false;
        }

        /// <summary>
        /// The acceptor reacts only to pair interactions that define a reply animation. The
        /// initiator turns if ShouldLookAt is set and animates if an animation is defined.
        /// </summary>
        private void OnInteractionStarted(InteractionsHandlingService.InteractionData interactionData)
        {
            if (interactionData.InteractionDefinition.RelationType == RelationType.Pair &&
                interactionData.AcceptorId == Id &&
                interactionData.InteractionDefinition.ReplyAnimation != null)
            {
                StopWalking();
                LookAtCharacter(interactionData.InitiatorId);
                IsInteracting = true;

                // The lock is released in AnimationComplete.
                if (interactionData.InteractionDefinition.LockMotion)
                {
                    MovementLocked = true;
                }

                InvokeAnimation(interactionData.InteractionDefinition.ReplyAnimation.Id,
                    interactionData.InteractionDefinition.ReplyAnimation.Iteartions);

                Debug.LogFormat("acceptor:{0}", GetPosition());
            }

            if (interactionData.InitiatorId == Id)
            {
                if (interactionData.InteractionDefinition.ShouldLookAt)
                {
                    LookAtCharacter(interactionData.AcceptorId);
                }

                if (interactionData.InteractionDefinition.Animation != null)
                {
                    StopWalking();
                    IsInteracting = true;

                    if (interactionData.InteractionDefinition.LockMotion)
                    {
                        MovementLocked = true;
                    }

                    InvokeAnimation(interactionData.InteractionDefinition.Animation.Id,
                        interactionData.InteractionDefinition.Animation.Iteartions);
                }

                Debug.LogFormat("initiator:{0}", GetPosition());
            }
        }

        /// <summary>
        /// Only the acceptor plays the reject animation, and only while not busy with another
        /// interaction.
        /// </summary>
        private void OnInteractionInteractionRejected(InteractionsHandlingService.InteractionData interactionData)
        {
            if (interactionData.AcceptorId != Id)
            {
                return;
            }

            if (!IsInteracting && interactionData.InteractionDefinition.RejectAnimation != null)
            {
                StopWalking();
                LookAtCharacter(interactionData.InitiatorId);
                InvokeAnimation(
                    interactionData.InteractionDefinition.RejectAnimation.Id,
                    interactionData.InteractionDefinition.RejectAnimation.Iteartions);
            }
        }

        /// <summary>
        /// True while an interaction animation plays; cleared by a new target or by
        /// AnimationComplete.
        /// </summary>
        private bool IsInteracting { get; set; }

        /// <summary>
        /// Uses the target's current position, floored to a cell, unlike GoToCharacter, which uses
        /// its destination.
        /// </summary>
        private void LookAtCharacter(int characterId)
        {
            var target = MapModel.GetCharacterById(characterId);

            var targetCell = Vector2Int.FloorToInt(target.GetPosition());
            var currentCell = Vector2Int.FloorToInt(GetPosition());

            Direction = GetDirection(currentCell.x, currentCell.y, targetCell.x, targetCell.y);
        }

        public override void AnimationComplete()
        {
            MovementLocked = false;
            IsInteracting = false;
        }
    }
}
