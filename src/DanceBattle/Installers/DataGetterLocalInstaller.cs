/*
 * Binds the first, next and last round data getters to local implementations. Each is transient,
 * so every resolve gets a new instance.
 */
using DanceBattle.DataGetters;
using DataGetters.LastRoundDataGetter;
using UnityEngine;
using Zenject;

namespace DanceBattle.Installers
{
    [CreateAssetMenu(fileName = "DataGetterLocalInstaller", menuName = "Installers/DataGetterLocalInstaller")]
    public class DataGetterLocalInstaller : ScriptableObjectInstaller<DataGetterLocalInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IFirstRoundDataGetter>().To<LocalFirstRoundDataGetter>().AsTransient();
            Container.Bind<INextRoundDataGetter>().To<LocalNextRoundDataGetter>().AsTransient();
            Container.Bind<ILastRoundDataGetter>().To<LocalLastRoundDataGetter>().AsTransient();
        }
    }
}
