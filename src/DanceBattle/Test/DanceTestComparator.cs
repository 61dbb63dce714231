/*
 * Compares client-side hit logs with the server's results for the same test run, and reports the
 * outcome through colored debug logs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DanceBattle.Test
{
    public class DanceTestComparator
    {
        public void Compare(List<TestDanceLogger.TestData> pointHitDatas, List<DanceTestActionResult> danceTestActionResults)
        {
            // The element-by-element checks run only when both lists have the same length.
            // Otherwise, only the final totals are compared.
            if (pointHitDatas.Count != danceTestActionResults.Count)
            {
                Debug.Log("<color=red>Event count not equal!</color>");
            }
            else
            {
                Debug.Log("<color=green>Element count equal!</color>");
                int i = 0;
                for (; i < pointHitDatas.Count; i++)
                {
                    // Stops at the first index whose running totals differ. For example, client
                    // 120 against server 130 at index 4 logs index 4 and skips the rest.
                    if (pointHitDatas[i].SumScore != danceTestActionResults[i].TrackScoreAfter)
                    {
                        Debug.Log(string.Format(
                            "<color=red>Elements are not equal</color>\nIndex{0}\nClientSum:{1}\nServerSum:{2}", i,
                            pointHitDatas[i].SumScore, danceTestActionResults[i].TrackScoreAfter));
                        break;
                    }
                }

                // i reaches Count only when the loop finished without a break.
                if (i == pointHitDatas.Count)
                {
                    Debug.Log("<color=green>Elements are equal</color>");
                }
            }


            // Runs in both branches and compares only the last entry of each list.
            if (pointHitDatas.Last().SumScore == danceTestActionResults.Last().TrackScoreAfter)
            {
                Debug.Log("<color=green>Score sums are equal</color>");
            }
            else
            {
                Debug.Log("<color=red>Score sums not equal</color>");
            }
        }
    }
}
