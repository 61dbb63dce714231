/*
 * Holds the data an item view draws: an item name and rarity, plus a count, a min–max range or a
 * small sprite, depending on which constructor built it. Properties are set once in a constructor,
 * and only BigImageItemName can be changed from outside. Range is null unless the first
 * constructor is used, and SmallImage is null unless the sprite constructor is used, so views must
 * know which form they got.
 */
namespace Ui.Item {
    using Skinning.Clothes;
    using UnityEngine;

    public class ItemViewModel : Base.IViewModel {
        public ItemViewModel(ItemName itemName, RangeData rangeData, Rarity itemRarity = Rarity.Common) {
            ItemName = itemName;
            ItemRarity = itemRarity;
            Range = rangeData;
        }

        public ItemViewModel(ItemName itemName, int count, Rarity itemRarity = Rarity.Common, ItemName? bigImageItemName = null) {
            ItemName = itemName;
            ItemRarity = itemRarity;
            Count = count;
            BigImageItemName = bigImageItemName;
        }

        /// <summary>
        /// No item name is given here, so the item gets ItemName.Item and Common rarity.
        /// </summary>
        public ItemViewModel(Sprite smallImage, int count) {
            SmallImage = smallImage;
            ItemName = ItemName.Item;
            ItemRarity = Rarity.Common;
            Count = count;
        }

        public ItemName ItemName { get; private set; }
        public Rarity ItemRarity { get; private set; }
        public int Count { get; private set; }
        public RangeData Range { get; private set; }
        public Sprite SmallImage { get; private set; }
        public ItemName? BigImageItemName { get; set; }

        public void ProcessViewReady() {}
        public void ProcessBeforeViewClosed() {}

        public class RangeData {
            public int Min;
            public int Max;

            public RangeData(int min, int max) {
                Min = min;
                Max = max;
            }
        }
    }
}
