/*
 * Colours a cell's sprite green while its model reports the cell free and red otherwise, following
 * the model's StateChanged event until the object is destroyed.
 */
using UnityEngine;
using Zenject;

namespace Map.Obstacles.ObstacleGridView
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ObstacleGridCellView : MonoBehaviour
    {
        [Inject] private ObstacleGridCellModel _model;
        private SpriteRenderer _sprite;

        [Inject]
        private void OnPostInject()
        {
            _sprite = GetComponent<SpriteRenderer>();
            _model.StateChanged += OnStateChanged;
            // Called once directly so the colour is right before the first state change.
            OnStateChanged();
        }

        private void OnDestroy()
        {
            _model.StateChanged -= OnStateChanged;
        }

        private void OnStateChanged()
        {
            _sprite.color = _model.IsFree ? Color.green : Color.red;
        }
    }
}
