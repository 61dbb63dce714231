/*
 * Holds three integer period settings for a dance battle as public fields.
 */
namespace DanceBattle
{
    public class DanceBattleSettings
    {
        public int StartPeriod;
        public int EndPeriod;
        public int BeforeRoundPause;
    }
}
