/*
 * Creates a character's scene object. For each model it makes a fresh DI subcontainer, binds the
 * model in it, adds a notificator view model chosen by the model's runtime type, and instantiates
 * the girl or man prefab resource through that subcontainer. The prefab is instantiated through
 * the subcontainer so its components can be injected with these bindings.
 */
using System;
using System.Collections.Generic;
using Ui.CharacterNotificators;
using Ui.LoadingUI_Welcome;
using Ui.Notificators;
using UnityEngine;
using Zenject;

namespace Map.Objects.Characters
{
    public class CharacterViewFactory
    {
        private const string GIRL_PREFAB_PATH = "Characters/Girl";
        private const string MAN_PREFAB_PATH = "Characters/Man";

        [Inject] private DiContainer _container;
        private DiContainer _subContainer;

        /// <summary>
        /// The lookup uses the exact runtime type, so a model whose type is not one of these four
        /// keys makes the dictionary indexer throw.
        /// </summary>
        private readonly Dictionary<Type, Func<ACharacterNotificatorViewModel>> _notificatorCreators =
            new Dictionary<Type, Func<ACharacterNotificatorViewModel>>
            {
                {typeof(MyPlayerCharacterViewModel), () => new MyPlayerCharacterNotificatorViewModel()},
                {typeof(OthersPlayerCharacterViewModel), () => new OthersPlayerCharacterNotificatorViewModel()},
                {typeof(NpcViewModel), () => new NpcCharacterNotificatorViewModel()},
                {typeof(DummyCharacterViewModel), () => new DummyCharacterNotificatorViewModel()},
            };

        public GameObject CreateView(ACharacterViewModel model)
        {
            // Every call replaces the stored subcontainer. CreateNotificatorViewModel reads this
            // field, so this line must come first.
            _subContainer = _container.CreateSubContainer();

            // The same model instance is bound under three contracts, so anything in the view
            // asking for any of them receives this model.
            _subContainer.Bind<IMapObjectModel>().FromInstance(model).AsSingle();
            _subContainer.Bind<ILookUpProvider>().FromInstance(model).AsSingle();
            _subContainer.Bind<ACharacterViewModel>().FromInstance(model).AsSingle();
            

            CreateNotificatorViewModel(model);

            GameObject view;
            var gender = model.Gender;
            switch (gender)
            {
                case CharacterGender.Female:
                    view = _subContainer.InstantiatePrefabResource(GIRL_PREFAB_PATH);
                    break;
                case CharacterGender.Male:
                    view = _subContainer.InstantiatePrefabResource(MAN_PREFAB_PATH);
                    break;
                // A gender value outside Female and Male stops creation with an exception instead
                // of producing a view.
                default:
                    var message = $"unsupported character gender: {gender}";
                    throw new ArgumentOutOfRangeException(message);
            }

            // For example, a model with Id 42 gets a view named "Avatar View (42)".
            view.name = $"Avatar View ({model.Id})";
            return view;
        }

        private void CreateNotificatorViewModel(ACharacterViewModel model)
        {
            var viewModel = _notificatorCreators[model.GetType()]();
            // The new view model is injected from the subcontainer before it is bound, so its
            // dependencies are filled before the prefab can resolve it.
            _subContainer.Inject(viewModel);
            _subContainer.Bind<ACharacterNotificatorViewModel>().FromInstance(viewModel);
        }
    }
}
