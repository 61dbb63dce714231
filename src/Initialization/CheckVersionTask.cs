/*
 * Startup task that asks the server whether the store version can run. A success response
 * completes the task. Anything else stores alert info whose button quits the application, and the
 * task fails. When an update is available, pressing the button also opens the store page before
 * quitting.
 */
using Services;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Task;
using Zenject;

namespace Initialization
{
    internal class CheckVersionTask : InitializeTask
    {
        [Inject] private NetworkService _networkService;
        [Inject] private ApplicationConfig _applicationConfig;

        protected override void OnStart()
        {
            // Sends the store public version from the config. The result arrives later through the
            // two handlers.
            var response = _networkService.CheckVersion(_applicationConfig.Version.StorePublicVersion);
            response.Completed += CheckVersionOnCompleted;
            response.Failed += CheckVersionOnFailed;
        }

        private void CheckVersionOnCompleted(Utils.Network.UrlLoader<CheckVersionResponse> loader)
        {
            // Both handlers detach on either outcome, so each request is handled once.
            loader.Completed -= CheckVersionOnCompleted;
            loader.Failed -= CheckVersionOnFailed;

            // A server error is treated like a lost connection and shows that alert.
            if (loader.Response.HasError)
            {
                ShowAlertWindow(loader.Response.error.message, "alert_title_no_connection", "alert_description_no_connection", "alert_button_no_connection_ok");
                return;
            }
            
            // Ok is checked first, so only a version accepted by the server lets startup continue.
            if (loader.Response.result.Ok)
            {
                InvokeCompleted();
                return;
            }
            // NewAvailable picks the update-ready alert, which opens the store. Otherwise a
            // processing alert is shown, and both paths fail the task.
            if (loader.Response.result.NewAvailable)
            {
                ShowAlertWindow(string.Empty, "alert_title_application_update_ready", "alert_description_application_update_ready", "alert_button_application_update_ready_ok",() =>
                {
                    _applicationConfig.OpenStorePage();
                });
            }
            else // Not available
            {
                ShowAlertWindow(string.Empty, "alert_title_application_update_processing", "alert_description_application_update_processing", "alert_button_application_update_processing_ok");
            }
            InvokeFailed();
        }

        private void CheckVersionOnFailed(Utils.Network.UrlLoader<CheckVersionResponse> loader, string errorMessage)
        {
            loader.Completed -= CheckVersionOnCompleted;
            loader.Failed -= CheckVersionOnFailed;
            ShowAlertWindow(errorMessage, "alert_title_no_connection", "alert_description_no_connection", "alert_button_no_connection_ok");
            InvokeFailed();
        }

        /// <summary>
        /// Wraps the texts in InitializeErrorInfo and fails the task. The yes-button callback runs
        /// the optional extra action first, then always calls Application.Quit.
        /// </summary>
        private void ShowAlertWindow(string error, string errorHeaderText = "", string errorMessageText = "",
            string errorButtonText = "", System.Action yesButtonPressedAdditionalAction = null)
        {
            var callBack = new Ui.YesNoDialog.YesNoDialogViewOptions.ButtonPressedDelegate(yesButtonPressed =>
            {
                yesButtonPressedAdditionalAction?.Invoke();
                Application.Quit();
            });
            
            ErrorInfo = new Utils.Task.InitializeErrorInfo(error, errorHeaderText, errorMessageText, errorButtonText, callBack);
            InvokeFailed();
        }
    }
}
