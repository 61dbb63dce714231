/// <summary>
/// Sources of a reward: level up, event end, office task, department, quest and dance battle end.
/// </summary>
public enum RewardType
{
    LevelUp,
    EventEnd,
    OfficeTask,
    Department,
    Quest,
    DanceBattleEnd
}
