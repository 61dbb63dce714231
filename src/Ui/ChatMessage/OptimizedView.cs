/*
 * A MonoBehaviour base that keeps the view model handed to it and lets subclasses tell
 * subscribers, passing themselves, that their size changed.
 */
using System;
using Ui.Base;
using UnityEngine;

namespace Ui.ChatMessage
{
    public class OptimizedView : MonoBehaviour
    {
        /// <summary>
        /// Starts as a no-op delegate that nobody can unsubscribe, so Invoke never meets null, even
        /// with no outside subscribers.
        /// </summary>
        private Action<OptimizedView> _SizeChanged = view => { };

        public event Action<OptimizedView> SizeChanged
        {
            add => _SizeChanged += value;
            remove => _SizeChanged -= value;
        }
        
        public AViewModel ViewModel { get; private set; }
        

        public virtual void SetViewModel(AViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        protected void InvokeSizeChangedEvent()
        {
            _SizeChanged.Invoke(this);
        }
        

    }
}
