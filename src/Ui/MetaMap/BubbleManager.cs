/*
 * Creates and destroys bubble views, and keeps at most one of the views it tracks opened. Each
 * created view gets its own listener, which closes every other tracked view when that view opens.
 * Remove must be called for each created view so that the listener is detached and the view is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using Zenject;

namespace Ui.MetaMap
{
    public class BubbleManager
    {
        [Inject]
        ResourceProvider _resourceProvider;
        [Inject]
        DiContainer _diContainer;

        /// <summary>
        /// Maps each view to the exact delegate subscribed to it, because a lambda can only be
        /// unsubscribed through the same instance.
        /// </summary>
        readonly Dictionary<Bubble.BubbleView, Action<bool>> _bubbleViews = new Dictionary<Bubble.BubbleView, Action<bool>>();
        
        public Bubble.BubbleView Create(Bubble.IBubbleData bubbleData)
        {
            var view = UnityEngine.Object.Instantiate(_resourceProvider.BubbleView);
            // Fills the [Inject] members on the new object's components before Init runs.
            _diContainer.InjectGameObject(view.gameObject);
            Action<bool> isOpenedOnChanged = (value) => { IsOpenedOnChanged(view, value); };
            _bubbleViews.Add(view, isOpenedOnChanged);
            // Init runs before this manager subscribes, so the initial closed state set inside
            // Init does not reach IsOpenedOnChanged.
            view.Init(bubbleData);
            view.IsOpened.Changed += isOpenedOnChanged;
            return view;
        }

        private void IsOpenedOnChanged(Bubble.BubbleView view,  bool value)
        {
            // Closing is ignored. Setting the other views to false re-enters here with false and
            // stops at this point.
            if (value == false)
            {
                return;
            }

            foreach (var bubbleView in _bubbleViews)
            {
                if (bubbleView.Key == view)
                {
                    continue;
                }
                bubbleView.Key.IsOpened.Value  = false;
            }
        }
        
        public void Remove(Bubble.BubbleView bubbleView)
        {
            bubbleView.BubbleData.Clear();
            // Throws if the view was never created here or was already removed.
            var isOpenedOnChanged = _bubbleViews[bubbleView];
            bubbleView.IsOpened.Changed -= isOpenedOnChanged;
            _bubbleViews.Remove(bubbleView);
            UnityEngine.Object.Destroy(bubbleView.gameObject);
        }
    }
}
