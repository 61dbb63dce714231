/*
 * Shows one of two Spine skeleton renderers and mirrors them horizontally so the character faces
 * the direction held by the injected ACharacterViewModel. After injection it subscribes to
 * DirectionChanged and applies the current direction at once. Setting CharacterDirection then
 * picks the renderer: _nw for N, NE and NW, and _sw for the other five. It also sets flipX on both
 * skeletons: true for N, NE, E and SE. The handler is removed in OnDestroy.
 */
using System;
using Map.Objects.Characters;
using Map.Objects.Characters.Directions;
using Zenject;

namespace Map.Objects.Characters.Directions
{
    public class CharacterDirectionComponent : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private Spine.Unity.SkeletonAnimation _nw;

        [UnityEngine.SerializeField]
        private Spine.Unity.SkeletonAnimation _sw;

        [Inject]
        private ACharacterViewModel _playerCharacterViewModel;

        private CharacterDirection _characterDirection;

        /// <summary>
        /// Zenject calls [Inject] methods after it fills the fields, so the view model is set by
        /// now. The immediate OnDirectionChanged call syncs the view with the current direction
        /// instead of waiting for the first change.
        /// </summary>
        [Inject]
        public void OnPostInject()
        {
            _playerCharacterViewModel.DirectionChanged += OnDirectionChanged;
            OnDirectionChanged();
        }

        private void OnDirectionChanged()
        {
            CharacterDirection = _playerCharacterViewModel.Direction;
        }

        public CharacterDirection CharacterDirection
        {
            get => _characterDirection;

            set
            {
                _characterDirection = value;

                // Only N, NE and NW show the _nw renderer; every other direction shows _sw. A
                // value outside the eight throws, and by then the field has already been assigned.
                switch (_characterDirection)
                {
                    case CharacterDirection.N:
                    case CharacterDirection.NE:
                    case CharacterDirection.NW:
                        _nw.gameObject.SetActive(true);
                        _sw.gameObject.SetActive(false);
                        break;

                    case CharacterDirection.E:
                    case CharacterDirection.SE:
                    case CharacterDirection.S:
                    case CharacterDirection.SW:
                    case CharacterDirection.W:
                        _nw.gameObject.SetActive(false);
                        _sw.gameObject.SetActive(true);
                        break;
                    
                    default:
                        throw new Exception($"Unsupported character direction '{_characterDirection}'");
                }
                
                // Both skeletons get the same flip so the hidden one already matches when it is
                // switched on. For example, NE shows _nw flipped and NW shows _nw unflipped.
                switch (_characterDirection)
                {
                    case CharacterDirection.N:
                    case CharacterDirection.NE:
                    case CharacterDirection.E:
                    case CharacterDirection.SE:
                        _nw.skeleton.flipX = true;
                        _sw.skeleton.flipX = true;
                        break;

                    case CharacterDirection.S:
                    case CharacterDirection.SW:
                    case CharacterDirection.W:
                    case CharacterDirection.NW:
                        _nw.skeleton.flipX = false;
                        _sw.skeleton.flipX = false;
                        break;
                    
                    default:
                        throw new Exception($"Unsupported character direction '{_characterDirection}'");
                }
            }
        }

        /// <summary>
        /// Removing the handler stops the longer-lived view model from calling into a destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            _playerCharacterViewModel.DirectionChanged -= OnDirectionChanged;
        }
    }
}
