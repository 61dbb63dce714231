/*
 * Shows modal dialogs built from a YesNoDialogView prefab under the object named
 * "OverLoadingConvas". Each dialog is instantiated through a sub-container of the injected DI
 * container that binds the dialog's options, so injected components of the prefab receive them.
 * The options are then also passed to the view directly. The invalid-version dialog's button quits
 * the application. The no-connection dialog calls a retry callback and destroys itself when
 * closed.
 */
using Ui;
using Ui.YesNoDialog;
using UnityEngine;
using Zenject;

namespace Services
{
    public class ZeroSceneWindowShower : MonoBehaviour
    {
        [SerializeField] private YesNoDialogView _yesNoDialogViewPrefab;
        
        private DiContainer _diContainer;

        /// <summary>
        /// Zenject calls this on injection. InstantiateElement needs the container, so no dialog
        /// can be shown before this runs.
        /// </summary>
        [Inject]
        private void OnPostInject(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }

        /// <summary>
        /// This dialog is not destroyed by this method; its button quits the application.
        /// </summary>
        public void ShowInvalidVersionWindow(string errorMessage)
        {
            var onYesButtonDelegateTask = new YesNoDialogViewOptions.ButtonPressedDelegate(yesButtonPressed =>
            {
                Application.Quit();
            });

            var dialogOptions = new YesNoDialogViewOptions("alert_title_application_update_processing", 
                "alert_description_application_update_processing", "alert_button_application_update_processing_ok",
                onYesButtonDelegateTask, null);

            // GameObject.Find returns null when no active object has this name, and reading
            // transform then throws.
            var container = GameObject.Find("OverLoadingConvas").transform;
            var yesNoDialogView = InstantiateElement(_yesNoDialogViewPrefab, container, dialogOptions);
        }

        /// <summary>
        /// Shows the no-connection dialog; its only button closes it and calls retry.
        /// </summary>
        public void ShowNoConnectionWindow(System.Action retry)
        {
            var dialogOptions = new YesNoDialogViewOptions("alert_title_no_connection",
                "alert_description_no_connection", "alert_button_no_connection_ok",
                yesButtonPressed => retry(), null);

            var yesNoDialogView = InstantiateElement(_yesNoDialogViewPrefab, GameObject.Find("OverLoadingConvas").transform, dialogOptions);
            yesNoDialogView.Closed += view => Destroy(yesNoDialogView.gameObject);
        }

        private YesNoDialogView InstantiateElement(
            YesNoDialogView prefab,
            Transform parent,
            YesNoDialogViewOptions yesNoDialogViewOptions)
        {
            // A fresh sub-container per dialog keeps each dialog's options binding separate.
            var subContainer = _diContainer.CreateSubContainer();
            subContainer.Bind<Ui.Base.IViewOptions>().FromInstance(yesNoDialogViewOptions);

            var gameObject = Object.Instantiate(prefab);
            subContainer.InjectGameObject(gameObject.gameObject);

            gameObject.gameObject.transform.SetParent(parent);
            // Placed as last sibling, so it draws above the canvas's other children.
            gameObject.gameObject.transform.SetAsLastSibling();
            // Reset after reparenting, because SetParent keeps the world transform by default.
            gameObject.gameObject.transform.localScale = Vector3.one;
            gameObject.gameObject.transform.localPosition = Vector3.zero;

            gameObject.SetViewOptions(yesNoDialogViewOptions);
            
            return gameObject;
        }
    }
}
