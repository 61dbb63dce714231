/*
 * Shows short floating messages in three styles. Init must come first: it stores the container and
 * loads one Resources prefab per kind. Each Show call creates a copy of its kind's prefab under
 * the container, fills it with translated text and centers it. It then runs a five-second tween
 * that fades, drifts and shrinks the copy before destroying it. Overlapping calls produce
 * independent copies.
 */
using System.Collections.Generic;
using DG.Tweening;
using Services.Localization;
using UnityEngine;
using Zenject;

namespace Ui.Mainscreen
{
    public class ContextMessageManager
    {
        /// <summary>
        /// Each kind maps to one prefab loaded in Init.
        /// </summary>
        enum ContextMessageKind { Positive, Negative, Neutral }

        /// <summary>
        /// Length in seconds of every message's animation.
        /// </summary>
        private const float DURATION = 5f;

        [Inject] private ILocalizationService _localizationService;
        
        private Transform _container;
        private Dictionary<ContextMessageKind, GameObject> _prefabs;

        public void Init(Transform container)
        {
            _container = container;
            _prefabs = new Dictionary<ContextMessageKind, GameObject>(){
                { ContextMessageKind.Positive, Resources.Load<GameObject>("Ui/ContextMessages/Positive") },
                { ContextMessageKind.Negative, Resources.Load<GameObject>("Ui/ContextMessages/Negative") },
                { ContextMessageKind.Neutral,  Resources.Load<GameObject>("Ui/ContextMessages/Neutral")  },
            };
        }

        public void ShowPositive(string key, params object[] values)
        {
            Show(ContextMessageKind.Positive, key, values);
        }

        public void ShowNegative(string key, params object[] values)
        {
            Show(ContextMessageKind.Negative, key, values);
        }

        public void ShowNeutral(string key, params object[] values)
        {
            Show(ContextMessageKind.Neutral, key, values);
        }

        private void Show(ContextMessageKind kind, string key, params object[] values)
        {
            // Throws if Init has not run, because _prefabs is null.
            var prefab = _prefabs[kind];
            // The copy keeps its world position when parented, and the next lines reset it to the
            // container's anchor.
            var go     = Object.Instantiate(prefab, _container, true);
            var view   = go.GetComponent<ContextMessage>();
            
            view.Text  = _localizationService.Translate(key, values);

            view.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // All three tweens run together for 5 s. Alpha goes from its current value to 0 with
            // InOutCubic, anchored Y goes from 0 to -100 linearly, and scale goes to 0.8 with
            // InCubic. Destruction runs only after all of them finish.
            DOTween.Sequence()
                .Append(DOTween.To(() => view.Alpha, v => { view.Alpha = v; }, 0, DURATION).SetEase(Ease.InOutCubic))
                .Join  (view.GetComponent<RectTransform>().DOAnchorPosY(-100, DURATION).SetEase(Ease.Linear))
                .Join  (view.GetComponent<RectTransform>().DOScale(0.8f, DURATION).SetEase(Ease.InCubic))
                .AppendCallback(() => { Object.Destroy(view.gameObject); });
        }
    }
}
