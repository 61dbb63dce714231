/*
 * Category buttons for customization screens. Each button gets its subcategory name and category
 * service at injection, and shows that category's image when the service has one. When selected it
 * switches material and tint.
 */
using static Services.CategoriesService;
using Ui.Utils.ASelector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Customization
{
	public class CategorySelector : AReinitableSelector<CategorySelectorButtonView, string>
	{
	}

	public class CategorySelectorButtonView : ASelectorButton<string>
	{
		[SerializeField] private Image _categoryImage;
		[SerializeField] private Material _activeCategoryButtonMaterial;
		[SerializeField] private Material _notActiveCategoryButtonMaterial;

		public override bool Selected
		{
			get { return base.Selected; }
			set
			{
				// Selected buttons use the active material with a cyan tint, others the inactive
				// material with white.
				_categoryImage.material = !value ? 
					_notActiveCategoryButtonMaterial : _activeCategoryButtonMaterial;
				_categoryImage.color = !value ? 
					Color.white : Color.cyan;
				base.Selected = value;
			}
		}

		[Inject]
		public void OnPostInject(string subCategoryName,
			CategoryServiceInstance categoryServiceInstance)
		{
			Value = subCategoryName;
			Sprite image = categoryServiceInstance.GetCategoryImage(Value);
			// With no image for the category, the sprite already on the button stays.
			if (image != null)
			{
				_categoryImage.sprite = image;
			}
		}

		public class Factory : PlaceholderFactory<string, CategoryServiceInstance,
			CategorySelectorButtonView>
		{
		}
	}
}
