/*
 * Binds everything a standalone dance test scene needs, as singletons. This covers the dance
 * machine with its timeline, interval and score models, a test clock, and the test player, logger
 * and comparator. It also binds a network-backed source of server results.
 */
using DanceBattle.DanceMachine;
using DanceBattle.Score;
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using Zenject;

namespace DanceBattle.Test
{
    public class DanceTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<SignalManager>().AsSingle();
            Container.Bind<TimeLineModel>().AsSingle();
            Container.Bind<IntervalCalculator>().AsSingle();
            Container.Bind<IntervalGetter>().AsSingle();
            Container.Bind<ScoreDataModel>().AsSingle();
            Container.BindInterfacesAndSelfTo<TestTimeService>().AsSingle();
            // NonLazy builds the logger, and the score calculator below, at install time even if
            // nothing requests them.
            Container.BindInterfacesAndSelfTo<TestDanceLogger>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<DanceMachine.DanceMachine>().AsSingle();
            Container.Bind<DanceMachinFailer>().AsSingle();
            Container.Bind<DanceTestComparator>().AsSingle();
            Container.BindInterfacesAndSelfTo<DanceTestPlayer>().AsSingle();
            Container.Bind<IDanceTestDataGetter>().To<NetworkDanceTestDataGetter>().AsSingle();
            Container.BindInterfacesAndSelfTo<ScoreCalculator>().AsSingle().NonLazy();

            
            SignalExtensionsOld.DeclareSignalOld<InitReadySignal>(Container);
            SignalExtensionsOld.DeclareSignalOld<RoundFinishedSignal>(Container);
            // Registers a factory that builds a DanceActionPointModel from DanceActionPointData.
            Container.BindFactory<DanceActionPointData, DanceActionPointModel, DanceActionPointModel.Factory>();
        }
    }
}
