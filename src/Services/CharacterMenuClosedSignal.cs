/*
 * Zenject signal carrying the player character view model when the menu closes.
 */
using Map.Objects.Characters;
using Zenject;

namespace Services
{
    public class CharacterMenuClosedSignal : Signal<CharacterMenuClosedSignal, PlayerCharacterViewModel>
    {
    }
}
