/*
 * Holds the display values for one collection and raises Clicked with that collection when its
 * list cell is tapped; the preview sprite is requested on first access and the same future is
 * reused after.
 */
namespace Ui.CollectionsList
{
    using System;
    using Services;
    using Services.CollectionsService;
    using Services.Resource;
    using UnityEngine;
    using global::Utils;
    
    public class CollectionItemViewData    
    {
        /// <summary>
        /// Starting with an empty handler lets OnClicked raise the event even when nothing has
        /// subscribed.
        /// </summary>
        public event Action<Collection> Clicked = collection => { };
        
        public CollectionItemViewData(Collection collection)
        {
            Collection = collection;
        }

        public string Name;
        public ResourcesService ResourcesService;
        private IFuture<Sprite> _previewFuture;
        public Collection Collection { get; private set; }
        public Sprite PreviewImage;
        public bool IsCompleted;
        public string Completed;
        public string ProgressText;
        public float ProgressBar;

        /// <summary>
        /// ResourcesService must be set before the first read; the load is requested once and the
        /// cached future is returned on every later read.
        /// </summary>
        public IFuture<Sprite> PreviewFuture
        {
            get
            {
                if (_previewFuture != null)
                {
                    return _previewFuture;
                }
                _previewFuture = ResourcesService.Load<Sprite>("collections", Collection.CollectionDefinition.SmallImage + ".png");
                return _previewFuture;
            }
        }

        public void OnClicked()
        {
            Clicked(Collection);
        }
    }
}
