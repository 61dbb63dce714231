/*
 * Shows a sprite that a future delivers later in the serialized Image. SetFuture drops the
 * handlers from any previous future and subscribes to the new one. Because the new future may
 * already be finished, it then runs the completion or cancellation handler at once. Each handler
 * unsubscribes from the future that called it, and OnDestroy unsubscribes from the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Zenject;

namespace Ui.Utils.FutureHandlers
{
    public class FutureSpriteHandler : MonoBehaviour
    {
        [SerializeField] private Image _image;
        
        private IFuture<Sprite> _future;

        public void SetFuture(IFuture<Sprite> future)
        {
            if (_future != null)
            {
                Unsubscribe(_future);
            }
            
            _future = future;
            Subscribe(_future);
            
            // Checked after subscribing, so a future that finished before this call is still
            // handled.
            if (_future.IsCompleted)
            {
                FutureOnCompleted(_future);
            }

            if (_future.IsCancelled)
            {
                FutureOnCancelled(_future);
            }
        }

        private void FutureOnCancelled(IFuture<Sprite> future)
        {
            Unsubscribe(future);
            // Cancellation leaves the image's current sprite in place and only logs an error.
            Debug.LogError("future sprite handler has failed");
        }
        
        private void FutureOnCompleted(IFuture<Sprite> future)
        {
            Unsubscribe(future);
            _image.sprite = future.Result;
        }
        
        private void Subscribe(IFuture<Sprite> future)
        {
            future.Completed += FutureOnCompleted;
            future.Cancelled += FutureOnCancelled;
        }
        
        private void Unsubscribe(IFuture<Sprite> future)
        {
            future.Completed -= FutureOnCompleted;
            future.Cancelled -= FutureOnCancelled;
        }

        public void Unsubscribe()
        {
            if (_future == null)
            {
                return;
            }
            
            _future.Completed -= FutureOnCompleted;
            _future.Cancelled -= FutureOnCancelled;
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }
    }
}
