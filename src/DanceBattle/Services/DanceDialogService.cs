/*
 * Shows a tutorial dialog prefab under a given canvas. Each dialog is built in a child DI
 * container that binds a fresh view model and options carrying the dialog data. The prefab path is
 * read once, from the ViewDefinitionAttribute on the TutorialDialogView type. Init must supply the
 * canvas before ShowDialog is called. Close closes and destroys the most recently shown dialog.
 */
using System;
using Services.Tutorial;
using Ui.Base;
using Ui.Tutorial;
using UnityEngine;
using Zenject;

namespace DanceBattle.Services
{
    public class DanceDialogService
    {
        private Canvas _canvas;

        private TutorialDialogView _dialogView;
        private readonly DiContainer _diContainer;
        private readonly string _prefabPath;

        public DanceDialogService(DiContainer diContainer)
        {
            _diContainer = diContainer;

            var viewDefinitionAttribute =
                (ViewDefinitionAttribute) Attribute.GetCustomAttribute(typeof(TutorialDialogView),
                    typeof(ViewDefinitionAttribute), false);
            // Throws if TutorialDialogView has no ViewDefinitionAttribute, because the cast result
            // would be null.
            _prefabPath = viewDefinitionAttribute.PrefabPath;
        }

        public void Init(Canvas canvas)
        {
            _canvas = canvas;
        }

        public void ShowDialog(TutorialDialogData tutorialDialogData)
        {
            // The child container keeps these bindings out of the parent and gives each dialog its
            // own view model.
            var subContainer = _diContainer.CreateSubContainer();
            subContainer.Bind<TutorialDialogViewModel>().AsSingle();
            subContainer.Bind<IViewOptions>().FromInstance(new TutorialDialogViewOptions(tutorialDialogData)).AsSingle();

            // Only the newest dialog is tracked; showing another one replaces this reference.
            _dialogView = subContainer.InstantiatePrefabResourceForComponent<TutorialDialogView>(_prefabPath);
            _dialogView.transform.SetParent(_canvas.transform, false);
        }

        public void Close()
        {
            // Unity's == reports a destroyed object as null, so calling Close again after
            // destruction logs this error.
            if (_dialogView == null)
            {
                Debug.LogError("No dialog opened");
                return;
            }

            _dialogView.Close();
            UnityEngine.Object.Destroy(_dialogView.gameObject);
        }
    }
}
