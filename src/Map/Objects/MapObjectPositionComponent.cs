/*
 * Moves the GameObject to the projected position of an injected map object model. A change only
 * sets a flag, and Update applies at most one projection per frame, so several changes in one
 * frame cost a single transform write.
 */
using Isometric;
using UnityEngine;
using Zenject;

namespace Map.Objects
{
    public sealed class MapObjectPositionComponent : MonoBehaviour
    {
        [Inject]
        private IMapObjectModel _model;
        
        [Inject]
        private IsometricProjector _projector;

        private bool _shouldUpdate;

        [Inject]
        private void OnPostInject()
        {
            _model.PositionChanged += OnPositionChanged;

            // Setting the flag once here makes the first Update place the object even if its
            // position never changes.
            OnPositionChanged();
        }

        private void OnPositionChanged()
        {
            _shouldUpdate = true;
        }

        private void Update()
        {
            if (!_shouldUpdate)
            {
                return;
            }
            
            transform.localPosition = _projector.IsoToUnity(_model.GetPosition());
            _shouldUpdate = false;
        }

        private void OnDestroy()
        {
            if (_model == null)
            {
                return;
            }
            
            _model.PositionChanged -= OnPositionChanged;
        }
    }
}
