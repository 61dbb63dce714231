/*
 * Four rate-game window modes, implicitly numbered 0 to 3 in order.
 */
using Ui.Utils;

namespace Ui.RateGameWindow
{
    public enum RateGameWindowMode
    {
        RateGame,
        Gratitude, 
        Commentary,
        Excuses
    }
}
