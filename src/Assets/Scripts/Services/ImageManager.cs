/*
 * Loads sprites from the "Images" resource directory through the base class's Load when it is
 * constructed, then serves them by category and name. Lookups go first by SpriteType and then by
 * sprite name.
 */
using System;

using Zenject;

using UnityEngine;

namespace Assets.Scripts.Services
{
    public class ImageManager : AResourceManagere<ImageManager.SpriteType, Sprite>
    {
        [Inject]
        public ImageManager()
        {
            // Load runs inside the constructor, so any failure is written to the console and
            // rethrown, and the manager is never constructed without its sprites.
            try
            {
                Load();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        protected override string Directory => "Images";

        /// <summary>
        /// An empty name, or a name missing from the category, is logged as an error and returns
        /// null, so callers must handle a null sprite.
        /// </summary>
        public Sprite GetSprite(SpriteType spriteType, string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                Debug.LogError("Null or empty sprite name");
                return null;
            }

            if (Resources[spriteType].TryGetValue(spriteName, out Sprite sprite))
                return sprite;

            Debug.LogErrorFormat("Failed to get sprite {0} {1}", spriteType, spriteName);
            return null;
        }

        public enum SpriteType : int
        {
            StoreItems = 0,
            Departments = 1,
            OfficeTasks = 2,
            LocationIcons = 3,
            Lockers = 4,
            NpcImages = 5,
            QuestIcons = 6,
            InteractionMenu = 7,
            EventIcons = 8,
            YesNoDialogIcons = 9,
            CurrencyIcons = 10,
            StatsIcons = 11,

            CustomizationCategory = 12,
            CustomizationSubcategory = 13,
            DanceTutorialImages = 14,
        }
    }
}
