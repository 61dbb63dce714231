/*
 * Button identifiers, each carrying its string through a StringValue attribute.
 */
using Utils;

namespace Services.Stats
{
  public enum Buttons
  {
    [StringValue("startGame")] WelcomeStartGame,
    [StringValue("talkTo")] NpcMenuTalkTo,
    [StringValue("collect")] QuestCollect
  }
}
