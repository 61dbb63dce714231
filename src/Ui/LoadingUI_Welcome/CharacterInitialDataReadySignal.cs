/*
 * Zenject signal carrying the CharacterInitialData that StartGame fires.
 */
using Services.Network;
using Zenject;

namespace Ui.LoadingUI_Welcome
{
    public class CharacterInitialDataReadySignal : Signal<CharacterInitialDataReadySignal, CharacterInitialData> {}
}
