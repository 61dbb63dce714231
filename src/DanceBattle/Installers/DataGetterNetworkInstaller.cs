/*
 * Binds the same round data getter interfaces to network implementations. The first and next
 * getters are singletons shared by all consumers; the last-round getter is transient.
 */
using DanceBattle.DataGetters;
using DataGetters.LastRoundDataGetter;
using UnityEngine;
using Zenject;

namespace DanceBattle.Installers
{
    [CreateAssetMenu(fileName = "DataGetterNetworkInstaller", menuName = "Installers/DataGetterNetworkInstaller")]
    public class DataGetterNetworkInstaller : ScriptableObjectInstaller<DataGetterNetworkInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IFirstRoundDataGetter>().To<NetworkFirstRoundDataGetter>().AsSingle();
            Container.Bind<INextRoundDataGetter>().To<NetworkNextRoundDataGetter>().AsSingle();
            Container.Bind<ILastRoundDataGetter>().To<NetworkLastRoundDataGetter>().AsTransient();
        }
    }
}
