/*
 * Displays one inventory item as a pooled UI card with its name key, an asynchronously loaded
 * preview sprite, novelty and put-on markers, usage-limit text and a pattern progress bar. Factory
 * picks a memory pool from the item's runtime type and spawns a card from it. It then calls
 * SetItem, which paints the card from the item's observable values and subscribes handlers that
 * repaint on each change. Despawn reverses this: it detaches those handlers, reparents the card
 * under the transform recorded when the pool created it, and hands it back to the pool matching
 * its item's type.
 */
using System;
using System.Collections.Generic;
using Services.Inventory;
using Services.Localization;
using Services.Resource;
using Ui.Utils;
using Ui.Utils.FutureHandlers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Customization
{
    public class ItemCard : MonoBehaviour
    {
        public class BaseFactory : MonoMemoryPool<ItemCard>
        {
            protected override void OnCreated(ItemCard item)
            {
                // Records the parent the pool created the card under, so ReturnToPool can move it
                // back there after the card has been placed in some list.
                item.ParentGroup = item.transform.parent;
            }
            
            /// <summary>
            /// Spawn and despawn add nothing here; binding happens in Factory.Spawn through
            /// SetItem, and unbinding in Factory.Despawn.
            /// </summary>
            protected override void OnSpawned(ItemCard item)
            {
            }

            protected override void OnDespawned(ItemCard item)
            {
            }
        }

        /// <summary>
        /// Two distinct subclass types let Factory receive two separate pools through injection.
        /// </summary>
        public class LookUpFactory : BaseFactory
        {
        }

        public class InteriorFactory : BaseFactory
        {
       
        }

        public class Factory
        {
            private readonly Dictionary<Type, MonoMemoryPool<ItemCard>> _factoryMapping;
            
            public Factory(
                    InteriorFactory interiorFactory,
                    LookUpFactory lookUpFactory
            )
            {
                // Keys are concrete runtime types, and ClothItem and BodypartItem share the
                // look-up pool.
                _factoryMapping = new Dictionary<Type, MonoMemoryPool<ItemCard>>
                                  {
                                          { typeof(InteriorItem), interiorFactory },
                                          { typeof(ClothItem), lookUpFactory },
                                          { typeof(BodypartItem), lookUpFactory },
                                  };
            }
            
            public ItemCard Spawn(IItem item)
            {

                // The lookup uses the exact runtime type, so an IItem of any type not listed above
                // throws KeyNotFoundException.
                ItemCard card = _factoryMapping[item.GetType()].Spawn();
                card.SetItem(item);
                return card;
            }
            
            public void Despawn(ItemCard card)
            {
                // The nested class may call the private Unity message directly; it runs
                // Unsubscribe so the item's observables stop calling into a pooled card.
                card.OnDestroy();
                // Back under the pool's group, so the card outlives the list it was shown in.
                card.ReturnToPool();
                // Item is not cleared by Unsubscribe, so the card still finds the pool it was
                // spawned from.
                _factoryMapping[card.Item.GetType()].Despawn(card);
            }
        }

        public Text UsedLimitText;
        public Image UsedLimitImage;

        /// <summary>
        /// When false, Click returns without raising Clicked.
        /// </summary>
        public bool Interacable = true;

        public IItem Item { get; private set; }
        
        private Transform ParentGroup;

        [SerializeField]
        private FutureSpriteHandler _futureSpriteHandler;
        
        /// <summary>
        /// Starts with a no-op handler so raising the event with no subscribers cannot throw.
        /// </summary>
        public event Action<IItem> Clicked = a => { };

        [SerializeField]
        private Image _selectionFrameImage;
        
        public TextMeshProLocalizerComponent ItemName;
        public Image ItemPreview;
        public GameObject Novelty;
        public GameObject SameNovelty;
        public GameObject PutOn;
        public GameObject SameIdPutOn;
        
        public RectTransform ProgressBar;
        public RectTransform ProgressBarMask;
        public Text ProgressText;

        /// <summary>
        /// When true, the preview uses _grayscaleMaterial while the item has no obtained patterns.
        /// </summary>
        public bool GrayScale = false;
        [SerializeField]
        private Material _grayscaleMaterial;

        [Inject]
        private ResourcesService _resourcesService;

        [Inject]
        private ILocalizationService _localizationService;
        
        [Inject]
        private Services.ViewedCardsService _viewedCardsService;
        
        private global::Utils.IFuture<Sprite> _futureSprite;

        public void SetItem(IItem item)
        {
            // Hides the selection frame because a reused card could still show the frame from its
            // previous item.
            _selectionFrameImage.gameObject.SetActive(false);
            Item = item;

            ItemName.SetKey(item.I18NKey);
            
            // The handler owns the pending sprite load; Unsubscribe releases it through the
            // handler.
            _futureSpriteHandler.SetFuture(
                    _resourcesService.Load<Sprite>(item.PreviewAssetBundlePath, item.PrevievImage)
            );

            
            if (Novelty != null)
            {
                // Applies the current flag, subscribes, then assigns a recomputed value: true only
                // when at least one pattern is obtained and the viewed-cards service reports the
                // item as new, so a Changed raised by that assignment reaches this card.
                OnNoveltyChanged(item.IsNovelty.Value);
                item.IsNovelty.Changed += OnNoveltyChanged;
                item.IsNovelty.Value = item.ObtainedPatternsCount.Value > 0 && _viewedCardsService.IsNovelty(item);
            }
            
            if (SameNovelty != null)
            {
                // OnNoveltyChanged sets both markers, so a change on either flag drives Novelty
                // and SameNovelty alike.
                OnNoveltyChanged(item.IsSameNovelty.Value);
                item.IsSameNovelty.Changed += OnNoveltyChanged;
                item.IsNovelty.Value = item.ObtainedPatternsCount.Value > 0 && _viewedCardsService.IsNovelty(item);
            }

            Used(item.Used.Value);
            item.Used.Changed += Used;
            item.ObtainedPatternsCount.Changed += OnPatternsObtainedChanged;
            OnPatternsObtainedChanged(item.ObtainedPatternsCount.Value);

            item.IsSameIdPutOn.Changed += OnIsSameIdPutOnChanged;
            OnIsSameIdPutOnChanged(item.IsSameIdPutOn.Value);
        }

        /// <summary>
        /// Mirrors SetItem's subscriptions, with the same Novelty and SameNovelty null checks, and
        /// does nothing beyond releasing the sprite when no item was ever set.
        /// </summary>
        public void Unsubscribe()
        {
            _futureSpriteHandler.Unsubscribe();
            
            if (Item != null)
            {
                Item.Used.Changed -= Used;
                Item.IsSameIdPutOn.Changed -= OnIsSameIdPutOnChanged;
                if (Novelty != null)
                {
                    Item.IsNovelty.Changed -= OnNoveltyChanged;
                }
                if (SameNovelty != null)
                {
                    Item.IsSameNovelty.Changed -= OnNoveltyChanged;
                }
                Item.ObtainedPatternsCount.Changed -= OnPatternsObtainedChanged;
            }
        }
        
        public void ReturnToPool()
        {
            transform.SetParent(ParentGroup, false);
        }

        /// <summary>
        /// Unity also calls this when the card object is destroyed, so handlers are detached even
        /// outside the pool.
        /// </summary>
        private void OnDestroy()
        {
            Unsubscribe();
        }

        public void Click()
        {
            if(!Interacable)
                return;
            
            Clicked(Item);
        }

        public void Select(bool selected)
        {
            if (_selectionFrameImage != null) _selectionFrameImage.gameObject.SetActive(selected);
        }

        private void Used(int isUsed)
        {
            // The argument only decides the PutOn marker; the text shows the item's
            // used-of-this-type count and limit, formatted through the localization key on the
            // text's own UiTextLocalizerComponent.
            if (PutOn != null) PutOn.SetActive(isUsed > 0);
            if (UsedLimitText != null)
            {
                string localizationKey = UsedLimitText.gameObject.GetComponent<UiTextLocalizerComponent>().LocalizationKey;
                string localizedText = _localizationService.Translate(localizationKey, Item.UsedOfThisType.Value,
                        Item.Limit);
                
                UsedLimitText.text = localizedText;
            }
        }
        
        private void OnNoveltyChanged(bool isNovelty)
        {
            if (Novelty != null)
            {
                Novelty.SetActive(isNovelty);
            }
            
            if (SameNovelty != null)
            {
                SameNovelty.SetActive(isNovelty);
            }
        }

        private void OnPatternsObtainedChanged(int obtained)
        {
            // The mask width is the full bar width scaled by obtained over PatternsMax, and its
            // height is kept; e.g. a 200-wide bar with 3 of 4 patterns gives a 150-wide mask.
            float h = ProgressBarMask.sizeDelta.y;
            ProgressBarMask.sizeDelta = new Vector2(
                ProgressBar.GetWidth() * obtained / Item.PatternsMax,
                h
            );
            
            string localizationKey = ProgressText.gameObject.GetComponent<UiTextLocalizerComponent>().LocalizationKey;
            string localizedText = _localizationService.Translate(localizationKey, obtained, Item.PatternsMax);
            ProgressText.text = localizedText;
            
            if (GrayScale)
                ItemPreview.material = Item.ObtainedPatternsCount.Value == 0 ? _grayscaleMaterial : null;
        }

        private void OnIsSameIdPutOnChanged(bool b)
        {
            if (SameIdPutOn == null) return;
            SameIdPutOn.gameObject.SetActive(b);
        }
    }
}
