/*
 * Identifies a quest target by action type and target string. The comparer gives value equality on
 * both fields, so ids built separately match as dictionary keys.
 */
using System;
using System.Collections.Generic;
using Services.Quests.Data;

namespace Services.Quests
{
    [Serializable]
    public class QuestTargetId
    {
        public QuestTargetId(ActionType actionType, string target)
        {
            ActionType = actionType;
            Target = target;
        }
        
        public ActionType ActionType;
        public string Target;
    }

    public class QuestTargetIdComparer : IEqualityComparer<QuestTargetId>
    {
        public bool Equals(QuestTargetId x, QuestTargetId y)
        {
            return x.ActionType == y.ActionType && x.Target == y.Target;
        }

        /// <summary>
        /// Neither the id nor its Target may be null.
        /// </summary>
        public int GetHashCode(QuestTargetId obj)
        {
            return obj.ActionType.GetHashCode() * 42 + obj.Target.GetHashCode();
        }
    }

}
