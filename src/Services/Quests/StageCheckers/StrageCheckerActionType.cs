/*
 * Attribute that binds a stage checker class to the ActionType it handles, read by
 * StageCheckerFactory.
 */
using System;
using Services.Quests.Data;

namespace Services.Quests.StageCheckers
{
    public class StrageCheckerActionType: Attribute
    {
        public ActionType ActionType;

        public StrageCheckerActionType(ActionType actionType)
        {
            ActionType = actionType;
        }
    }
}
