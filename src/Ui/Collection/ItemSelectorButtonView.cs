/*
 * Selector button that shows a sprite and a mark image. The mark's visibility follows an observed
 * bool. Zenject calls OnPostInject with the three factory arguments in the Factory's order. The
 * image keeps its current sprite when the sprite is null. The mark state is applied once at
 * injection and then on every change. Destroying the button removes its handler.
 */
namespace Ui.Collection
{
    using System;
    using Services;
    using Ui.Utils.ASelector;
    using UnityEngine;
    using UnityEngine.UI;
    using global::Utils;
    using Zenject;
    using Object = UnityEngine.Object;

    public class ItemSelectorButtonView : ASelectorButton<Sprite>
    {
        private ObservedValue<bool> _marked;

        [SerializeField] private Image _subCategoryImage;
        [SerializeField] private Image _markImage;

        [Inject]
        public void OnPostInject(Sprite sprite, ObservedValue<bool> marked, CategoriesService.CategoryServiceInstance categoryServiceInstance)
        {
            Value = sprite;
            if (Value != null)
            {
                _subCategoryImage.sprite = Value;
            }

            _marked = marked;
            _marked.Changed += MarkedOnChanged;
            MarkedOnChanged(_marked.Value);
        }

        private void OnDestroy()
        {
            _marked.Changed -= MarkedOnChanged;
        }

        private void MarkedOnChanged(bool marked)
        {
           _markImage.gameObject.SetActive(marked);
        }

        public class Factory : PlaceholderFactory<Sprite, ObservedValue<bool>, CategoriesService.CategoryServiceInstance, ItemSelectorButtonView>
        {
        }
    }
}
