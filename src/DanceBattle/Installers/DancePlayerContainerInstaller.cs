/*
 * Binds the human player's subcontainer. It has the same core services as the bot container, plus
 * timeline and hit-accuracy view models, fail sound, SFX and a dance recorder. Input comes from
 * InputAdapter, fed by the scene-level InputSignal and the InputInProgressSignal declared here.
 * The character data provider is the instance held by the parent container's SceneDataProvider.
 */
using System.Linq;
using DanceBattle.Animations;
using DanceBattle.Character;
using DanceBattle.Character.Ui;
using DanceBattle.DanceMachine;
using DanceBattle.DataRefreshers;
using DanceBattle.HittingAccuracyShower;
using DanceBattle.InputSource;
using DanceBattle.MusicPlayer;
using DanceBattle.Score;
using DanceBattle.Score.Ui;
using DanceBattle.SFX;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeLine.Ui.TimeLine;
using Zenject;

namespace DanceBattle.Installers
{
    public sealed class DancePlayerContainerInstaller : MonoInstaller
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
            Container.Bind<TimeLineViewModel>().AsTransient();
            Container.Bind<HittingAccuracyShowerViewModel>().AsTransient();

            Container.BindInterfacesAndSelfTo<CharacterViewModel>().AsSingle();
            Container.BindInterfacesAndSelfTo<AnimationProvider>().AsSingle();
            
            Container.Bind<FailSoundPlayer>().AsSingle().NonLazy();

            // Bound without NonLazy, so the adapter is created when first resolved, and only then
            // does its PostInject subscribe to the input signals.
            Container.Bind<IInputSource>().To<InputAdapter>().AsSingle();
            Container.Bind<IDanceRecorder>().To<DanceRecorder>().AsSingle();
            
            Container.BindInterfacesAndSelfTo<SFXManager>().AsSingle().NonLazy();
            
            // Reads the player provider from the first parent container's SceneDataProvider.
            var playerCharacterContainerDataProvider = Container.ParentContainers.First().Resolve<SceneDataProvider>().PlayerCharacterContainerDataProvider;
            Container.Bind<PlayerCharacterContainerDataProvider>().FromInstance(playerCharacterContainerDataProvider).AsSingle();
            Container.Bind<PlayerCharacterDataRefresher>().AsSingle().NonLazy();

            // Declared in this container rather than the scene one, so each player subcontainer
            // gets its own InputInProgressSignal for InputAdapter to listen to.
            Container.DeclareSignalOld<InputInProgressSignal>();
        }
    }
}
