/*
 * Registers the application-wide services with the Zenject container, so each scene that resolves
 * one of these types gets the same shared instance. Most bindings are plain AsSingle singletons. A
 * few expose one singleton under several types, and a few create or find Unity objects instead of
 * plain classes.
 */
using Common;
using Initialization;
using DanceBattle.Services;
using Ui.LoadingScreen;
using Services;
using Services.Bundle;
using Services.Definitions;
using Services.Dialogs;
using Services.Filesystem;
using Services.Localization;
using Services.Network;
using Services.Resource;
using Services.Skinning;
using Services.Sound;
using Services.Tutorial;
using Services.UserOptionsService;
using Ui;
using Ui.Base;
using Utils;
using Zenject;
using Ui.YesNoDialog;
using Ui.StatsAnimation;
using Network;
using Services.Stats;
using Services.Location;
using Ui.Mainscreen;
using Ui.Mainscreen.RewardLimitTimer;
using Initialization.Network;
using Assets.Scripts.Services;

namespace Installers
{
	public class ProjectInstaller : MonoInstaller
	{
		/// <summary>
		/// Zenject calls this while building the container. The bindings only describe how to
		/// obtain each instance, and creation waits until something resolves it.
		/// </summary>
		public override void InstallBindings()
		{

            Container.Bind<ZeroSceneInitQueueData>().AsSingle();

            Container.Bind<FilesystemService>().AsSingle();

            Container.Bind<AuthService>().AsSingle();

			// BindInterfacesAndSelfTo registers the concrete type and every interface it
			// implements against one shared instance.
			Container.BindInterfacesAndSelfTo<NetworkService> ().AsSingle ();
            Container.BindInterfacesAndSelfTo<MultiplayerService>().AsSingle();

            Container.Bind<DefinitionService>().AsSingle();

            Container.Bind<SkinService>().AsSingle();

            Container.Bind<ApplicationConfig>().AsSingle();

            Container.Bind<BundleService>().AsSingle();

            Container.Bind<ResourcesService>().AsSingle ();

            Container.Bind<RandomNameService>().AsSingle();

            // Creates a new GameObject carrying this component when the binding is resolved.
            Container.Bind<DefaultMonoBehaviour>().FromNewComponentOnNewGameObject().AsSingle();

			// Binds a single instance created from the asset at this Resources path, so the asset
			// must exist there.
			Container.Bind<ResourceProvider>().FromNewScriptableObjectResource("ScriptableObjects/ResourceProvider").AsSingle();


			Container.Bind<SoundManager>().AsSingle();
            // FromResolve hands out the SoundManager singleton bound above, so the concrete type
            // and both interfaces share one instance instead of each interface getting its own.
            Container.Bind<ISoundManager>().To<SoundManager>().FromResolve();
		    Container.Bind<ISoundManagerVolumeController>().To<SoundManager>().FromResolve();

			Container.Bind<LocalizationService>().AsSingle();
			// Same pattern: both interfaces resolve to the one LocalizationService singleton.
			Container.Bind<ILocalizationService>().To<LocalizationService>().FromResolve();
		    Container.Bind<ILocalizationController>().To<LocalizationService>().FromResolve();

            Container.Bind<IUserOptionsService>().To<UserOptionsService>().AsSingle();
		    Container.Bind<SoundVolume>().AsSingle();
		    Container.Bind<MusicVolume>().AsSingle();
		    // The name is qualified from the global namespace, so Localization means the type in
		    // Services.UserOptionsService and not a name brought in by the imports above.
		    Container.Bind<global::Services.UserOptionsService.Localization>().AsSingle();

			Container.Bind<GrafanaService>().AsSingle();
            Container.Bind<CrossSceneCharacterDataProvider>().AsSingle();
            Container.Bind<DanceBattleResultData>().AsSingle();
            Container.Bind<DanceCooldownService>().AsSingle();
            Container.BindInterfacesAndSelfTo<DanceActualCheckerService>().AsSingle();

            Container.Bind<SignalManager>().AsSingle();

            Container.Bind<TutorCheckpointData>().AsSingle();

            Container.Bind<ImageManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<SplashScreenService>().AsSingle();
            Container.BindInterfacesAndSelfTo<SplashScreenViewModel>().AsSingle();
		    Container.Bind<TutorialStorage>().AsSingle();
            // GameObject.Find runs when this binding is installed, so an active object named
            // InitRunner must already be in the loaded scene. The window shower is taken from its
            // components.
            Container.Bind<ZeroSceneWindowShower>().FromComponentsOn(UnityEngine.GameObject.Find("InitRunner")).AsSingle();
            Container.BindInterfacesAndSelfTo<GameSessionInfo>().AsSingle();
        }
	}
}
