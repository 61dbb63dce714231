/*
 * Holds one reward grant (experience, rating, win scores, money, charisma stats, bundles and
 * items) and turns it into display entries. The bundle type parameter is either
 * OptionalBundleData, which gives a min–max range, or StaticBundleData, which gives a fixed
 * amount, and ToItemViewModels branches on which one it is. Derived reward types add two grants
 * together through the protected Sum helper. IsEmpty reports whether any of the checked parts
 * holds a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Services.Network.Responses.MultiplayerService;
using Skinning.Clothes;
using Ui.Item;

namespace Services.Network.Responses.Base
{
    [Serializable]
    public class RewardsBase<T> where T : BundleData
    {
        public int experience;
        public int rating;
        [JsonProperty("win_scores")] public int WinScores;
        public GetCharacterStateResponse.Money money = new GetCharacterStateResponse.Money();
        public GetCharacterStateResponse.Stats stats = new GetCharacterStateResponse.Stats();

        public List<T> bundles = new List<T>();
        public List<ItemReceivedResponse.ItemId> Items = new List<ItemReceivedResponse.ItemId>();

        /// <summary>
        /// Builds a new reward of the derived type. Money and stats are added through their +
        /// operators, and experience and rating are added as integers. WinScores stays zero, and
        /// bundles and Items stay as the new empty lists. Both arguments, and their money and
        /// stats, must be non-null.
        /// </summary>
        protected static TSum Sum<TSum>(TSum lhs, TSum rhs) where TSum : RewardsBase<T>, new()
        {
            return new TSum
                {
                    money = lhs.money + rhs.money,
                    stats = lhs.stats + rhs.stats,
                    experience = lhs.experience + rhs.experience,
                    rating = lhs.rating + rhs.rating
                };
        }

        /// <summary>
        /// True only when money, charisma, experience and rating are all zero and there are no
        /// bundles. WinScores and Items are not checked.
        /// </summary>
        public virtual bool IsEmpty
        {
            get
            {
                return 
                    money.IsEmpty && 
                    stats.IsEmpty &&
                    experience == 0 &&
                    rating == 0 &&
                    !bundles.Any();
            }
        }

        /// <summary>
        /// Adds one entry for each part that has a value, always in this order: coins, bucks,
        /// recyclate, bundles, experience, charisma, rating. Currencies, experience and charisma
        /// appear only when positive. Rating appears for any non-zero value, so a loss such as -15
        /// is listed too.
        /// </summary>
        public List<ItemViewModel> ToItemViewModels()
        {
            List<ItemViewModel> res = new List<ItemViewModel>();
            if (money.soft_currency > 0)
            {
                res.Add(new ItemViewModel(ItemName.Coin, money.soft_currency, Rarity.Common));
            }
            if (money.hard_currency > 0)
            {
                res.Add(new ItemViewModel(ItemName.Buck, money.hard_currency, Rarity.Common));
            }
            if (money.recycles > 0)
            {
                res.Add(new ItemViewModel(ItemName.Recyclate, money.recycles, Rarity.Common));
            }
            // All bundles collapse into a single Bundle entry, and its amount depends on the
            // bundle type.
            if (bundles.Count > 0)
            {
                if (typeof(T) == typeof(OptionalBundleData))
                {
                    var optionalBundleData = (this.bundles as List<OptionalBundleData>);
                    // The cast succeeds because T is exactly OptionalBundleData here. The ranges
                    // are summed, so bundles of 1–3 and 2–5 give one entry ranging 3–8.
                    res.Add(new ItemViewModel(ItemName.Bundle, new ItemViewModel.RangeData(optionalBundleData.Sum(it=>it.min), optionalBundleData.Sum(it=>it.max)), Rarity.Common));
                }
                else if (typeof(T) == typeof(StaticBundleData))
                {
                    var optionalBundleData = (this.bundles as List<StaticBundleData>);
                    // Fixed amounts are summed, so amounts 2 and 3 give one entry of 5.
                    res.Add(new ItemViewModel(ItemName.Bundle, optionalBundleData.Sum(it=>it.amount), Rarity.Common));
                }
                else
                {
                    // Any other BundleData subclass throws, but only when the bundles list is
                    // non-empty.
                    throw new Exception("Unsupported bundle type");
                }
            }
            if (experience > 0)
            {
                res.Add(new ItemViewModel(ItemName.Experience, experience, Rarity.Common));
            }
            if (stats.charisma > 0)
            {
                res.Add(new ItemViewModel(ItemName.Charisma, stats.charisma, Rarity.Common));
            }
            if (rating != 0)
            {
                res.Add(new ItemViewModel(ItemName.Rating, rating, Rarity.Common));
            }
            return res;
        }

    }

    [Serializable]
    public class OptionalBundleData : BundleData
    {
        public int min;
        public int max;
    }

    [Serializable]
    public class StaticBundleData : BundleData
    {
        public int amount;

        /// <summary>
        /// Copies amount and bundleId from another instance, so the copy can change without
        /// affecting the source.
        /// </summary>
        public StaticBundleData(StaticBundleData bundleData)
        {
            this.amount = bundleData.amount;
            this.bundleId = bundleData.bundleId;
        }

        /// <summary>
        /// Newtonsoft.Json uses this public parameterless constructor in preference to the copying
        /// one.
        /// </summary>
        public StaticBundleData()
        {
        }
    }

    [Serializable]
    public abstract class BundleData
    {
        public string bundleId;
    }
}
