/*
 * Loads four category configurations from JSON text assets in Unity Resources when Zenject injects
 * the service, and wraps each one in a CategoryServiceInstance. Each instance deserializes a list
 * of categories, merges subcategories that appear under several categories into one entry, and
 * builds lookup tables for names, icons and category membership. Icon lookups turn icon ids into
 * sprites through ImageManager. Three inventory item types are mapped to three of the instances.
 * The public fields stay null until OnPostInject has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Services
{
    public class CategoriesService
    {
        /// <summary>
        /// Zenject fills this field before it calls the [Inject] method, so it is already set when
        /// OnPostInject passes it to every instance.
        /// </summary>
        [Inject] private ImageManager _imageManager;

        /// <summary>
        /// Only Bodypart, Subject and Object have entries, and Collections is not reachable through
        /// this map.
        /// </summary>
        private Dictionary<StuffObtainigService.ItemType, CategoryServiceInstance> _inventoryCategorization;
        public CategoryServiceInstance Wardrobe;
        public CategoryServiceInstance Interior;
        public CategoryServiceInstance BeautySalon;
        public CategoryServiceInstance Collections;
        
        /// <summary>
        /// Runs after field injection and loads all four configs synchronously. If a resource path
        /// is missing, Resources.Load returns null and the constructor fails when it reads
        /// textAsset.text.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            Wardrobe = new CategoryServiceInstance(_imageManager, "Configs/Customization/WardrobeCategory");
            Interior = new CategoryServiceInstance(_imageManager, "Configs/Customization/InteriorCategory");
            BeautySalon = new CategoryServiceInstance(_imageManager, "Configs/Customization/BeautySalonCategory");
            Collections = new CategoryServiceInstance(_imageManager, "Configs/Customization/CollectionsCategory");

            _inventoryCategorization = new Dictionary<StuffObtainigService.ItemType, CategoryServiceInstance>
            {
                {StuffObtainigService.ItemType.Bodypart, BeautySalon},
                {StuffObtainigService.ItemType.Subject, Wardrobe},
                {StuffObtainigService.ItemType.Object, Interior}
            };
        }

        /// <summary>
        /// An item type with no entry in the map throws KeyNotFoundException, so callers should
        /// pass only the three mapped types.
        /// </summary>
        public CategoryServiceInstance GetInventoryCategorization(StuffObtainigService.ItemType itemType)
        {
            return _inventoryCategorization[itemType];
        }

        public class CategoryServiceInstance
        {
            private readonly List<CategoryDef> _configDef;
            private readonly Config _config;
            private ImageManager _imageManager;

            /// <summary>
            /// Loads the text asset, deserializes it and builds the lookup tables in one go, so a
            /// malformed config fails here rather than on first lookup.
            /// </summary>
            public CategoryServiceInstance(ImageManager imageManager, string configPath)
            {
                _imageManager = imageManager;
                var textAsset = Resources.Load<TextAsset>(configPath);
                _configDef = JsonConvert.DeserializeObject<List<CategoryDef>>(textAsset.text);
                _config = CreateConfig(_configDef);
            }
            
            /// <summary>
            /// Returns the localization key of the first definition kept for this subcategory, and
            /// throws KeyNotFoundException for an unknown name.
            /// </summary>
            public string GetSubcategoryNameKey(string subcategoryName)
            {
                return _config.subcategoryNames[subcategoryName];
            }
            
            /// <summary>
            /// If ImageManager returns null, this returns a placeholder sprite over a new 1x1
            /// texture so callers never get null. An unknown subcategory name still throws from the
            /// dictionary lookup.
            /// </summary>
            public Sprite GetSubcateroryImage(string subcategoryName)
            {
                var iconId = _config.subcategoryImages[subcategoryName];
                var iconSprite = _imageManager.GetSprite(ImageManager.SpriteType.CustomizationSubcategory, iconId);
                return iconSprite ?? Sprite.Create(new Texture2D(1, 1), new Rect(), new Vector2());
            }

            public Sprite GetCategoryImage(string categoryName)
            {
                var iconId = _config.categoryImages[categoryName];
                var iconSprite = _imageManager.GetSprite(ImageManager.SpriteType.CustomizationCategory, iconId);
                return iconSprite ?? Sprite.Create(new Texture2D(1, 1), new Rect(), new Vector2());
            }

            /// <summary>
            /// The keys come from the deduplicated subcategory list, so a subcategory listed under
            /// two categories appears only once.
            /// </summary>
            public IEnumerable<string> GetAllSubcategories()
            {
                return _config.subcategoryImages.Keys;
            }

            /// <summary>
            /// Returns a fresh copy, so a caller that changes the list does not change the stored
            /// configuration.
            /// </summary>
            public List<string> GetSubcategories(string categoryName)
            {
                return _config.categoryConfig[categoryName].ToList();
            }

            public List<string> GetAllCategories()
            {
                return _config.categoryConfig.Keys.ToList();
            }

            /// <summary>
            /// A subcategory can belong to several categories, so this returns every matching
            /// category key, lazily evaluated. For example, "hats" listed under "head" and
            /// "accessories" yields both, and an unknown subcategory yields nothing.
            /// </summary>
            public IEnumerable<string> GetCategory(string subcategory)
            {
                return _config.categoryConfig
                    .Where(it => it.Value.Contains(subcategory))
                    .Select(it => it.Key);
            }

            /// <summary>
            /// The category tables are keyed by category type, so ToDictionary throws
            /// ArgumentException if two categories share a type. The subcategory tables rely on
            /// GetSubCategories having removed duplicate types first.
            /// </summary>
            private Config CreateConfig(List<CategoryDef> def)
            {
                var config = new Config();
                var subCategories = GetSubCategories(def);

                config.subcategoryImages = subCategories.ToDictionary(x => x.type, y => y.icon);
                config.subcategoryNames = subCategories.ToDictionary(x => x.type, y => y.name_i18n_key);
                config.categoryImages = def.ToDictionary(x => x.type, y => y.icon);
                // Each category keeps its own subcategory types in config order, including types
                // that other categories share.
                config.categoryConfig = def.ToDictionary(x => x.type, y => y.subcategories.Select(x => x.type).ToList());
                return config;
            }

            /// <summary>
            /// Keeps the first definition of each subcategory type in the order it is met. A later
            /// definition with the same type and the same icon is skipped, even if its name key or
            /// sex differs. A later one with a different icon throws.
            /// </summary>
            private List<SubCategoryDef> GetSubCategories(List<CategoryDef> categoryDefs)
            {
                var subcategories = new List<SubCategoryDef>();
                foreach (var defination in categoryDefs)
                {
                    foreach (var categoryDefSubcategory in defination.subcategories)
                    {
                        var subcategoryWithSameName = subcategories.Find(x => x.type == categoryDefSubcategory.type);
                        if (subcategoryWithSameName != null)
                        {
                            if (subcategoryWithSameName.icon != categoryDefSubcategory.icon)
                            {
                                throw new Exception(
                                    $"Subcategory config invalid! Subcategory [{subcategoryWithSameName.type}] contains different icons");
                            }
                            continue;
                        }
                        subcategories.Add(categoryDefSubcategory);
                    }
                }
                return subcategories;
            }

            /// <summary>
            /// Shape of one category entry in the JSON; Json.NET maps the fields by name.
            /// </summary>
            private class CategoryDef
            {
                public string type;
                public string icon;
                public List<SubCategoryDef> subcategories;
            }

            private class SubCategoryDef
            {
                public string sex;
                public string type;
                public string icon;
                public string name_i18n_key;
            }

            /// <summary>
            /// Lookup tables built once per instance and only read afterwards.
            /// </summary>
            private class Config
            {
                public Dictionary<string, string> categoryImages;
                public Dictionary<string, string> subcategoryImages;
                public Dictionary<string, string> subcategoryNames;
                public Dictionary<string, List<string>> categoryConfig;
            }
        }

    }
}
