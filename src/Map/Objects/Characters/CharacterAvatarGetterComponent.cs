/*
 * While a photo is taken, turns the character to face SE with its animation reset, then restores
 * the facing it had before. PrepareForPhoto must run before PhotoDone; otherwise PhotoDone applies
 * the enum's default value.
 */
using Map.Objects.Characters.Animation;
using Map.Objects.Characters.Directions;
using UnityEngine;

namespace Map.Objects.Characters
{
    [RequireComponent(typeof(CharacterDirectionComponent))]
    [RequireComponent(typeof(CharacterAnimationComponent))]
    class CharacterAvatarGetterComponent : MonoBehaviour
    {
        public Transform SelfieStick;

        private CharacterDirectionComponent _characterDirectionComponent;
        private CharacterAnimationComponent _characterAnimationComponent;
        private CharacterDirection _direction;

        private void Start()
        {
            // RequireComponent guarantees that both components exist on this object, so these
            // lookups are only cached once here.
            _characterDirectionComponent = GetComponent<CharacterDirectionComponent>();
            _characterAnimationComponent = GetComponent<CharacterAnimationComponent>();
        }

        public void PrepareForPhoto()
        {
            // The current facing is saved first so that PhotoDone can put it back after the forced
            // SE direction.
            _direction = _characterDirectionComponent.CharacterDirection;
            _characterAnimationComponent.Reset();
            _characterDirectionComponent.CharacterDirection = CharacterDirection.SE;
        }

        public void PhotoDone()
        {
            _characterDirectionComponent.CharacterDirection = _direction;
        }
    }
}
