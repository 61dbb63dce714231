/*
 * Zenject signal that carries the id of a pressed UI button.
 */
using Zenject;

namespace Services
{
    public class ButtonPressedSignal : Signal<ButtonPressedSignal, string>
    {
    }
}
