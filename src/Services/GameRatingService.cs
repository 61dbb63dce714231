/*
 * Keeps an integer local option whose nonzero value marks the game as rated; Apply does nothing,
 * and _default is never assigned, so Default is 0.
 */
using Services.UserOptionsService;
using Zenject;

namespace Services
{
    public class GameRatingService : ALocalOption<int>
    {
        private readonly int _default;

        public bool IsGameWasRated => Value != 0;

        protected override void Apply(int value) {}
        protected override int Default => _default;

        [Inject]
        private void OnPostInject()
        {
            Init();
        }
    }
}
