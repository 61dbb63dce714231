/*
 * Binds the bot dancer's subcontainer: timeline, interval, dance machine, score and character
 * services. InputPlayer is the input source, so the bot replays a supplied event list instead of
 * live input. Models are mostly singletons within this container, while the score, name and level
 * view models are transient, so each consumer gets its own.
 */
using System.Linq;
using DanceBattle.Animations;
using DanceBattle.Character;
using DanceBattle.Character.Ui;
using DanceBattle.DanceMachine;
using DanceBattle.DataRefreshers;
using DanceBattle.InputSource;
using DanceBattle.Score;
using DanceBattle.Score.Ui;
using DanceBattle.TimeLine.DataModel;
using Zenject;

namespace DanceBattle.Installers
{
    public class DanceBotContainerInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<TimeLineModel>().AsSingle();
            
            Container.Bind<IntervalCalculator>().AsSingle();
            Container.Bind<IntervalGetter >().AsSingle();
            Container.Bind<IDanceMachine>().To<DanceMachine.DanceMachine>().AsSingle();
            Container.BindInterfacesAndSelfTo<DanceMachinFailer>().AsSingle();

            Container.Bind<IScoreViewModel>().To<ScoreViewModel>().AsTransient();
            Container.Bind<ScoreDataModel>().AsSingle();
            Container.BindInterfacesAndSelfTo<ScoreCalculator>().AsSingle().NonLazy();

            Container.Bind<CharacterStatsDataModel>().AsSingle();
            Container.Bind<NameViewModel>().AsTransient();
            Container.Bind<LevelViewModel>().AsTransient();

            Container.BindInterfacesAndSelfTo<CharacterViewModel>().AsSingle();
            Container.BindInterfacesAndSelfTo<AnimationProvider>().AsSingle();
            
            // NonLazy builds InputPlayer at install time, so its constructor subscribes to the
            // start and round-finished signals; BindInterfacesAndSelfTo also registers it as
            // IInputSource and ITickable.
            Container.BindInterfacesAndSelfTo<InputPlayer>().AsSingle().NonLazy();

            // SceneDataProvider is resolved from the first parent container, so this installer has
            // to run in a subcontainer of the scene container.
            var playerCharacterContainerDataProvider = Container.ParentContainers.First().Resolve<SceneDataProvider>().BotCharacterContainerDataProvider;
            Container.Bind<BotContainerDataProvider>().FromInstance(playerCharacterContainerDataProvider).AsSingle();
            Container.Bind<BotContainerDataRefresher>().AsSingle().NonLazy();
        }
    }
}
