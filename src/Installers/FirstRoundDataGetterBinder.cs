/*
 * Binds IFirstRoundDataGetter to the local or network getter, as UseLocal selects.
 */
using DanceBattle.DataGetters;

namespace Installers
{
    [System.Serializable]
    public class FirstRoundDataGetterBinder :
        GenericBinder<LocalFirstRoundDataGetter, NetworkFirstRoundDataGetter, IFirstRoundDataGetter>
    {
    }
}
