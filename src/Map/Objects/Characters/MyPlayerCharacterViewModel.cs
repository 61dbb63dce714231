/*
 * View model for the local player's own character. Each new target grid cell is sent to
 * NetworkService to be saved. Any move that was not produced by following cancels an active
 * follow. Its handler is added before base.OnPostInject and removed before base.Unsubscribe.
 */
using Services.Network;
using UnityEngine;
using Zenject;

namespace Map.Objects.Characters
{
    public class MyPlayerCharacterViewModel : PlayerCharacterViewModel
    {
        [Inject] private NetworkService _network;

        public MyPlayerCharacterViewModel(int id, CharacterGender characterGender) : base(id, characterGender)
        {
        }

        protected override void OnPostInject()
        {
            TargetGridPosition.Changed += OnTargetPositionSet;
            base.OnPostInject();
        }

        private void OnTargetPositionSet(Vector2Int position)
        {
            _network.SaveCharacterPosition(position.x, position.y);

            // SetPositionByFollowing is true only while GoToCharacter sets the target, so a move
            // the player makes while following ends the follow.
            if (IsFollowing && !SetPositionByFollowing)
            {
                StopFollowing();
            }
        }

        public override void Unsubscribe()
        {
            TargetGridPosition.Changed -= OnTargetPositionSet;
            base.Unsubscribe();
        }
    }
}
