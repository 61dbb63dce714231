/*
 * Zenject signal carrying one bool; InputAdapter counts true as a start and false as an end.
 */
using Zenject;

namespace DanceBattle.InputSource
{
    public class InputInProgressSignal : Signal<InputInProgressSignal, bool>  { }
}
