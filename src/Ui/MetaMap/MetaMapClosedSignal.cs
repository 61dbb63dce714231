/*
 * A Zenject signal type with no payload and no members of its own.
 */
using Zenject;

namespace Ui.MetaMap
{
    public class MetaMapClosedSignal : Signal<MetaMapClosedSignal>
    {
    }
}
