/*
 * Turns each point hit from the dance machine into a caption key and style for the view.
 */
using System;
using DanceBattle.DanceMachine;

namespace DanceBattle.HittingAccuracyShower
{
    public class HittingAccuracyShowerViewModel
    {
        private readonly IDanceMachine _danceMachine;
        /// <summary>
        /// The empty default handler lets Invoke run when nobody is subscribed.
        /// </summary>
        public event Action<HittingAccuracyVisualizationData> ShowText = a => { };

        public HittingAccuracyShowerViewModel(IDanceMachine danceMachine)
        {
            _danceMachine = danceMachine;
            Subscribe();
        }

        private void Subscribe()
        {
            _danceMachine.PointHitEvent += OnPointHitEvent;
        }

        private void OnPointHitEvent(PointHitData pointHitData)
        {
            if (pointHitData.DanceActionPointModel.Success)
            {
                ShowText.Invoke(new HittingAccuracyVisualizationData(pointHitData.IntervalData.Name,
                    pointHitData.IntervalData.Style));
            }
            else if (pointHitData.DanceActionPointModel.DanceActionPointData.Id != pointHitData.InputEvent.EventData ||
                     pointHitData.IntervalData == null)
            {
                // A failed hit shows the red miss caption only when the input id differs from the
                // point's id or no interval matched. A failed hit with a matching id and an
                // interval falls through to the interval's own caption.
                ShowText.Invoke(new HittingAccuracyVisualizationData("hud_dance_caption_miss", "accuracy_style_red"));
            }
            else
            {
                ShowText.Invoke(new HittingAccuracyVisualizationData(pointHitData.IntervalData.Name,
                    pointHitData.IntervalData.Style));
            }
        }

        private void Unsubscribe()
        {
            _danceMachine.PointHitEvent -= OnPointHitEvent;
        }
    }
}
