/*
 * A clock whose CurrentTime is set by hand, so the test player can step time between ticks.
 */
using DanceBattle.TimeService;

namespace DanceBattle.Test
{
    public class TestTimeService : ITimeService
    {
        public int CurrentTime { get; set; }
    }
}
