/*
 * Builds the GameObject for one model's view with its own child DI container. The container binds
 * that model as both IMapObjectModel and StaticObjectModel, plus itself under the id the view
 * injects, and then injects the object so the view's post-inject setup runs against it.
 */
using UnityEngine;
using Zenject;

namespace Map.Objects.Static
{
    public sealed class StaticObjectViewFactory
    {
        [Inject]
        private DiContainer _container;

        public StaticObjectView CreateView(StaticObjectModel model)
        {
            var go = new GameObject();
            var view = go.AddComponent<StaticObjectView>();
            // Example: model Id 12 with definition Id "tree" gives "MapObject View 12 (tree)".
            go.name = string.Format("MapObject View {0} ({1})", model.Id, model.Definition.Id);

            DiContainer viewContainer = _container.CreateSubContainer();
            viewContainer.Bind<IMapObjectModel>().FromInstance(model).AsSingle();
            viewContainer.Bind<StaticObjectModel>().FromInstance(model).AsSingle();
            viewContainer.Bind<DiContainer>().WithId("StaticObjectViewContainer").FromInstance(viewContainer).AsSingle();
            // Must come after all bindings, because injection runs the view's OnPostInject, which
            // resolves the model from this container.
            viewContainer.InjectGameObject(go);

            return view;
        }
    }
}
