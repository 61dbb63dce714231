/*
 * A Zenject signal type with no payload and no members of its own.
 */
using UnityEngine;
using Zenject;

namespace Ui.MetaMap
{
    public class MetaMapOpenedSignal : Signal<MetaMapOpenedSignal>
    {
    }
}
