/*
 * Reply whose result is a list of full character states. Each state gathers worn and body items,
 * tasks, stats, level and money as nested serializable classes. Stats and Money define + operators
 * and IsEmpty checks, which RewardsBase uses to add grants together and to test whether a grant is
 * empty.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetCharacterStateResponse :
        AServerResponse<List<GetCharacterStateResponse.CharacterState>>
    {
        [Serializable]
        public class CharacterState
        {
            public string avatar;
            public int cid;
            public string name;
            public int sex;
            /// <summary>
            /// GetLookResponse.CharacterLook converts wear_items into its subject array and
            /// body_items into its body part array.
            /// </summary>
            public CharacterLookPartState[] wear_items;
            public CharacterLookPartState[] body_items;
            public string color;
            public Task[] tasks;
            public Stats stats;
            public Level level;
            public Money money;
            public bool is_payer;
            public int dance_rating;
            public int dance_count;
            public bool in_dance_battle;
        }

        [Serializable]
        public sealed class CharacterLookPartState
        {
            public string item_id;
            public string pattern_id;

            public CharacterLookPartState(string itemId, string patternId)
            {
                item_id = itemId;
                pattern_id = patternId;
            }

            /// <summary>
            /// With this parameterless constructor present, Newtonsoft.Json creates the instance
            /// first and then fills the fields.
            /// </summary>
            public CharacterLookPartState()
            {
            }
        }

        [Serializable]
        public sealed class Task
        {
            public string task_id;
            public string title;
            public bool in_progress;
            public bool is_finished;
            public bool is_skipable;
            public int time_limit;
        }
        
        [Serializable]
        public sealed class Stats
        {
            public int charisma;

            /// <summary>
            /// Adds charisma into a new instance and leaves both operands unchanged, so 2 + 3 gives
            /// 5.
            /// </summary>
            public static Stats operator +(Stats lhs, Stats rhs)
            {
                return new Stats()
                    {
                        charisma = lhs.charisma + rhs.charisma
                    };
            }

            /// <summary>
            /// Empty only when charisma is exactly zero, so a negative value counts as non-empty.
            /// </summary>
            public bool IsEmpty {
                get {
                    return charisma == 0;
                }
            }
        }

        [Serializable]
        public sealed class Level
        {
            public int experience;
            public int progress;
            public int level;
            public int next_lvl_exp;
        }

        [Serializable]
        public sealed class Money
        {
            public int soft_currency;
            public int hard_currency;
            public int recycles;

            /// <summary>
            /// Adds each currency on its own into a new instance, so (soft 10, hard 1, recycles 0)
            /// + (5, 0, 2) gives soft 15, hard 1, recycles 2.
            /// </summary>
            public static Money operator +(Money lhs, Money rhs)
            {
                return new Money()
                {
                    soft_currency = lhs.soft_currency + rhs.soft_currency,
                    hard_currency = lhs.hard_currency + rhs.hard_currency,
                    recycles = lhs.recycles + rhs.recycles
                };
            }

            /// <summary>
            /// Empty only when all three currencies are zero.
            /// </summary>
            public bool IsEmpty {
                get {
                    return soft_currency == 0 && hard_currency == 0 && recycles == 0;
                }
            }
        }
    }
}
