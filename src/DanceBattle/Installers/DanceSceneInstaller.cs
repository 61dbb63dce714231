/*
 * Registers the scene-wide services that both dancer subcontainers can resolve from their parent.
 * These include dialog, tutorial and UI modification services, settings, the round scheduler, the
 * time service with its corrector, the music player and round results. It also adds factories for
 * lookup parts, action points and fake round data view models, plus the scene signals.
 * StartSignal, RoundFinishedSignal and InputSignal declared here reach InputPlayer, InputAdapter
 * and DanceBattleMusicPlayer.
 */
using DanceBattle.Animations;
using DanceBattle.CameraRecorder;
using DanceBattle.Character;
using DanceBattle.DataRefreshers;
using DanceBattle.HittingAccuracyShower;
using DanceBattle.InputSource;
using DanceBattle.RoundResults;
using DanceBattle.RoundScheduler;
using DanceBattle.Services;
using DanceBattle.Signals;
using DanceBattle.SFX;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeLine.Ui;
using DanceBattle.Views;
using global::DanceBattle.MusicPlayer;
using global::DanceBattle.Score;
using Initialization;
using Services;
using Services.Sound;
using Services.Tutorial;
using Services.Tutorial.Effects;
using Services.UiModificationService;
using UnityEngine;
using Utils;
using Zenject;

namespace DanceBattle.Installers
{
    public sealed class DanceSceneInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<DanceDialogService>().AsSingle();
            
            Container.BindInterfacesAndSelfTo<TutorialService>().AsSingle();
            Container.Bind<UiModificationService>().AsSingle();
            Container.Bind<DanceBattleSettings>().AsSingle();
            Container.Bind<ApplicationConfig>().AsSingle();
            // NonLazy, so the scheduler is created when the container is built even if nothing
            // requests it.
            Container.Bind<RoundScheduler.RoundScheduler>().AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<TimeService.TimeService>().AsSingle();
            Container.BindInterfacesAndSelfTo<TimeService.TimeCorrector>().AsSingle();

            // FromResolve reuses the existing SoundManager binding from the container hierarchy
            // instead of creating a new one; DanceBattleMusicPlayer gets it as ISoundLoader.
            Container.Bind<ISoundLoader>().To<SoundManager>().FromResolve();
            // NonLazy, so its PostInject subscribes to StartSignal as soon as the container is
            // built.
            Container.BindInterfacesAndSelfTo<DanceBattleMusicPlayer>().AsSingle().NonLazy();

            Container.Bind<RoundResultsDataStorage>().AsSingle();
            Container.BindInterfacesTo<RoundFinishedViewModel>().AsSingle();
            // Passing true lets the lookup also find the view on an inactive object.
            Container.Bind<SaveDanceToFileButtonView>().FromComponentInHierarchy(true);

            Container.BindFactory<global::Services.Network.ItemReceivedResponse.ItemId, CharacterLookupPart, CharacterLookupPart.Factory>();
            Container.BindFactory<DanceActionPointData, DanceActionPointModel, DanceActionPointModel.Factory>();
            
            Container.DeclareSignalOld<InputSignal>();
            Container.DeclareSignalOld<ShowDebugHUDSignal>();

            Container.DeclareSignalOld<DanceBattleFinishedSignal>();
            Container.DeclareSignalOld<FinishViewShownSignal>();
            
            
            // Both dancer installers resolve SceneDataProvider through ParentContainers, so it has
            // to stay bound at scene level.
            Container.Bind<SceneDataProvider>().AsSingle();
            Container.Bind<DanceBattleFinishedViewModel>().AsTransient();
            Container.Bind<DanceBattleResultDataWriter>().AsSingle().NonLazy();
            
            Container.BindFactory<ObservedValue<int>, ObservedValue<int>, FakeRoundDataViewModel, FakeRoundDataViewModel.Factory>();

            Container.DeclareSignalOld<InitReadySignal>();
            Container.DeclareSignalOld<StartSignal>();
            Container.DeclareSignalOld<StartCountDownTimerSignal>();
            Container.DeclareSignalOld<ShowRoundTimerSignal>();
            Container.DeclareSignalOld<ShowRoundResultSignal>();
            Container.DeclareSignalOld<RoundFinishedSignal>();
            
            Container.DeclareSignalOld<ButtonPressedSignal>();
            Container.Bind<TutorCheckpointData>().AsSingle();
        }
    }
}
