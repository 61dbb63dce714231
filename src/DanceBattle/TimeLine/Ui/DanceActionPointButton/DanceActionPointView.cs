/*
 * A scroller cell that draws one timeline point from a DanceActionPointViewModel. SetData
 * subscribes to the model's state and debug-HUD values, colors the background for the current
 * state, picks the icon from an inspector list by sprite name, and shows the point's time when the
 * debug HUD is on. Later value changes update the color and the time label through those
 * subscriptions until UnsetData or OnDestroy removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.TimeLine.Ui.TimeLine;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DanceBattle.TimeLine.Ui.DanceActionPointButton
{
    public class DanceActionPointView : EnhancedScrollerCellView, ITimeLineViewItem
    {
        /// <summary>
        /// Inspector pairing of a sprite name with its icon, matched against SpriteName.
        /// </summary>
        [Serializable]
        public class ActionIdSprite
        {
            public string action_id;
            public Sprite Sprite;
        }

        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _timeTextMeshProText;
        [SerializeField] private List<ActionIdSprite> _actionIdSprites;

        
        [SerializeField] private Color _successColor;
        [SerializeField] private Color _failColor;
        
        
        public DanceActionPointViewModel DanceActionPointViewModel { get; private set; }

        public void SetData(ATimeLineItemViewModel aTimeLineItemViewModel)
        {
            // Throws InvalidCastException unless the item is a DanceActionPointViewModel.
            DanceActionPointViewModel = (DanceActionPointViewModel) aTimeLineItemViewModel;
            
            // SetData does not unsubscribe a previous model, so a reused cell needs UnsetData
            // between calls or handlers stack up.
            Subscribe();
            
            // Applies the state the model already holds, so the color is right before any change
            // arrives.
            DanceActionPointStateOnChanged(DanceActionPointViewModel.DanceActionPointState.Value);
            
            var sprite = _actionIdSprites.FirstOrDefault(x => x.action_id == DanceActionPointViewModel.SpriteName);
            if (sprite == null)
            {
                Debug.LogError($@"[DanceActionPointButtonView] List of sprites for action id's 
                        don't contain sprite for specified action id: {DanceActionPointViewModel.Id}.");
                // When no sprite matches, the image and the time text are left as they were.
                return;
            }
            
            _image.sprite = sprite.Sprite;

            _timeTextMeshProText.text = DanceActionPointViewModel.Time.ToString();
            _timeTextMeshProText.gameObject.SetActive(DanceActionPointViewModel.ShowDebugHud.Value);
        }

        public void UnsetData()
        {
            Unsubscribe();
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            DanceActionPointViewModel.DanceActionPointState.Changed += DanceActionPointStateOnChanged;
            DanceActionPointViewModel.ShowDebugHud.Changed += ShowDebugHudOnChanged;
        }

        private void Unsubscribe()
        {
            DanceActionPointViewModel.DanceActionPointState.Changed -= DanceActionPointStateOnChanged;
            DanceActionPointViewModel.ShowDebugHud.Changed -= ShowDebugHudOnChanged;
        }

        private void DanceActionPointStateOnChanged(DanceActionPointState danceActionPointState)
        {
            var color = Color.black;
            switch (danceActionPointState)
            {
                case DanceActionPointState.Default:
                    // Default uses the color from the action definition; Succeeded and Failed use
                    // the inspector colors.
                    color = DanceActionPointViewModel.Color;
                    break;
                case DanceActionPointState.Succeeded:
                    color = _successColor;
                    break;
                case DanceActionPointState.Failed:
                    color = _failColor;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(danceActionPointState), danceActionPointState, null);
            }

            _backgroundImage.color = color;
        }

        private void ShowDebugHudOnChanged(bool showDebugHud)
        {
            _timeTextMeshProText.gameObject.SetActive(showDebugHud);
        }
    }
}
