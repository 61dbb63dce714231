/*
 * Quest kinds numbered from 1, so default(QuestType), which is 0, matches no member.
 */
namespace Services.Quests.Data
{
  public enum QuestType
  {
    Story = 1,
    Created = 2,
    Auto = 3,
    Daily = 4,
    Weekly = 5,
    Generated = 6
  }
}
