/*
 * Fills a selector with sub-category buttons; each button's value is the sub-category name, and it
 * shows that sub-category's image when the category service has one.
 */
using static Services.CategoriesService;
using Services.Inventory;
using Ui.Utils.ASelector;
using UnityEngine;
using Zenject;

namespace Ui.Customization
{
    public class SubCategorySelector : AReinitableSelector<SubCategorySelectorButtonView, string>
    {
    }

    public class SubCategorySelectorButtonView : ASelectorButton<string>
    {
        [SerializeField]
        private UnityEngine.UI.Image _subCategoryImage;

        /// <summary>
        /// Zenject calls this after injection with the factory's arguments; Value is set first
        /// because the image lookup uses it, and a null image leaves the prefab's sprite.
        /// </summary>
        [Inject]
        public void OnPostInject(string subCategoryName, CategoryServiceInstance categoryServiceInstance)
        {
            Value = subCategoryName;

            Sprite subCategoryImage = categoryServiceInstance.GetSubcateroryImage(Value);

            if (subCategoryImage != null)
            {
                _subCategoryImage.sprite = subCategoryImage;
            }
        }

        public class Factory : PlaceholderFactory<string, CategoryServiceInstance, SubCategorySelectorButtonView>
        {
        }
    }
}
