/*
 * A dancer that adds nothing to the ADancer base members.
 */
namespace DanceBattle.Dancers
{
    public class BotDancer : ADancer
    {
    }
}
