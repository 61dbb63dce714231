/*
 * Registers the scene's services in a Zenject container. The first group is constructed here at
 * install time and bound as single instances. The rest are bound with AsSingle alone, so the
 * container builds each one when it is first requested and fills its dependencies from these
 * bindings.
 */
using Common;
using Map;
using Map.Obstacles;
using Npc;
using Services;
using Services.Bundle;
using Services.CharactersInteractions;
using Services.Definitions;
using Services.Location;
using Services.Network;
using Services.Resource;
using Services.Skinning;
using UnityEngine;
using Utils;
using Zenject;

namespace MyNamespace
{
    public class PhotoBoothInstaller : MonoInstaller
    {
        public ResourceProvider ResourceProvider;

        public override void InstallBindings()
        {
            // Resolving this creates a fresh game object carrying the component, only once,
            // because it is bound as a single instance.
            Container.Bind<DefaultMonoBehaviour>().FromNewComponentOnNewGameObject().AsSingle();

            Container.Bind<IObstacleMapModel>().FromInstance(new ObstacleMapModel()).AsSingle();
            Container.Bind<MapModel>().FromInstance(new MapModel()).AsSingle();
            Container.Bind<MultiplayerService>().FromInstance(new MultiplayerService()).AsSingle();
            Container.Bind<CharacterStateService>().FromInstance(new CharacterStateService()).AsSingle();
            Container.Bind<NetworkService>().FromInstance(new NetworkService()).AsSingle();
            Container.Bind<LocationService>().FromInstance(new LocationService()).AsSingle();
            Container.Bind<ObstacleRelocationManager>().FromInstance(new ObstacleRelocationManager()).AsSingle();
            // Binds the object assigned to the public serialized field, so every request gets that
            // same object.
            Container.Bind<ResourceProvider>().FromInstance(ResourceProvider);
            Container.Bind<ResourcesService>().AsSingle();
            Container.Bind<SkinService>().AsSingle();
            Container.Bind<BundleService>().AsSingle();
            Container.Bind<ApplicationConfig>().AsSingle();
            Container.Bind<InteractionsHandlingService>().AsSingle();
            Container.Bind<DefinitionService>().AsSingle();
        }
    }
}
