/*
 * A pooled button that shows one customization item's colour pattern, its lock state and a novelty
 * marker. The pool records the button's parent and default image colours when the button is
 * created, binds an item and subscribes to its Obtained and IsNovelty changes on each reuse, and
 * removes those subscriptions when the button is despawned.
 */
namespace Ui.ColorSelector
{
    using UnityEngine;
    using UnityEngine.UI;
    using Utils.ASelector;
    using Zenject;

    public class ItemPatternButtonView : ASelectorButton<Customization.IItem>
    {
        public class Pool : MonoMemoryPool<Customization.IItem, ItemPatternButtonView>
        {
            /// <summary>
            /// Colorless patterns show the image colours the button had when it was created.
            /// </summary>
            protected override void Reinitialize(Customization.IItem item, ItemPatternButtonView itemView)
            {
                itemView.Value = item;
                // Coloured patterns paint the inner image with the primary colour and the outer
                // image with the secondary.
                if (!itemView.Value.ColorPattern.Colorless)
                {
                    itemView._innerImage.color = itemView.Value.ColorPattern.Colors.PrimaryColor;
                    itemView._outerImage.color = itemView.Value.ColorPattern.Colors.SecondaryColor;
                }
                else
                {
                    itemView._innerImage.color = itemView._defaultInnerColor;
                    itemView._outerImage.color = itemView._defaultOuterColor;
                }

                itemView.SetLock(item.Obtained.Value);
                itemView.SetNovelty(item.IsNovelty.Value);
                // These subscriptions stay until OnDespawned calls Unsubscribe on the same Value.
                item.Obtained.Changed += itemView.SetLock;
                item.IsNovelty.Changed += itemView.SetNovelty;
            }

            protected override void OnCreated(ItemPatternButtonView item)
            {
                // Recorded once so ReturnToPool can put the button back under its original parent.
                item.ParentGroup = item.transform.parent;
                item._defaultInnerColor = item._innerImage.color;
                item._defaultOuterColor = item._outerImage.color;
                
            }

            protected override void OnSpawned(ItemPatternButtonView item)
            {
                
            }

            protected override void OnDespawned(ItemPatternButtonView item)
            {
                item.Unsubscribe();
            }
        }

        [SerializeField] private Image _outerImage;
        [SerializeField] private Image _innerImage;
        [SerializeField] private Image _lockImage;
        [SerializeField] private GameObject _noveltyImage;

        private Color _defaultInnerColor;
        private Color _defaultOuterColor;

        protected Transform ParentGroup;

        /// <summary>
        /// An obtained count of 0 or less shows the lock; 1 or more hides it.
        /// </summary>
        private void SetLock(int isObtained)
        {
            _lockImage.gameObject.SetActive(isObtained <= 0);
            _noveltyImage.SetActive(Value.IsNovelty.Value);
        }

        /// <summary>
        /// The marker shows only for a novel item that has been obtained: a novel item with 0
        /// obtained stays hidden.
        /// </summary>
        private void SetNovelty(bool isNovelty)
        {
            _noveltyImage.SetActive(isNovelty && Value.Obtained.Value> 0);
        }

        private void Unsubscribe()
        {
            Value.Obtained.Changed -= SetLock;
            Value.IsNovelty.Changed -= SetNovelty;
        }
        /// <summary>
        /// Passing false keeps the local position, rotation and scale relative to the restored
        /// parent.
        /// </summary>
        public void ReturnToPool()
        {
            transform.SetParent(ParentGroup, false);
        }
    }
}
