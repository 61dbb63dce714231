/*
 * Carries a character's new level and rewards, and lets two Rewards values be added together, with
 * bundle amounts merged by bundleId.
 */
using System;
using System.Linq;
using Services.Network.Responses.Base;

namespace Services.Network.Responses.MultiplayerService
{
    public class CharacterLevelChangedResponse
    {
        [Serializable]
        public class Rewards: RewardsBase<StaticBundleData>
        {
            /// <summary>
            /// Takes the other fields from Sum, then rebuilds bundles from lhs and merges each rhs
            /// bundle into them. A matching bundleId gets its amount added; otherwise a new entry
            /// is appended. For example, lhs A:2 with rhs A:3, B:1 gives A:5, B:1.
            /// </summary>
            public static Rewards operator +(Rewards lhs, Rewards rhs)
            {
                var sum = Sum(lhs, rhs);
                sum.bundles = lhs.bundles.Select(it => new StaticBundleData(it)).ToList();
                foreach (var otherBundle in rhs.bundles)
                {
                    // If lhs holds duplicate ids, only the first match is updated.
                    var selfBundle = sum.bundles.FirstOrDefault(it => it.bundleId == otherBundle.bundleId);
                    if (selfBundle != null)
                    {
                        selfBundle.amount += otherBundle.amount;
                    }
                    else
                    {
                        sum.bundles.Add(new StaticBundleData(otherBundle));
                    }
                }

                return sum;
            }
        }
        public int cid;
        public int uid;
        public GetCharacterStateResponse.Level level;
        /// <summary>
        /// Created up front, so the field is non-null when the payload omits reward.
        /// </summary>
        public Rewards reward = new Rewards();
    }
}
