/*
 * Zenject signal carrying the player character view model when the menu opens.
 */
using Map.Objects.Characters;
using Zenject;

namespace Services
{
    public class CharacterMenuOpenedSignal : Signal<CharacterMenuOpenedSignal, PlayerCharacterViewModel>
    {
    }
}
