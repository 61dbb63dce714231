/*
 * Startup task that fetches the dialog definitions from the server, hands them to
 * DialogEngine.Init and reports completion or failure. Each loader handler first unsubscribes both
 * handlers, so the task reacts only once to whichever outcome arrives.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Services.Dialogs
{
    public class InitDialogEngine : InitializeTask
    {
        [Inject]
        private DialogEngine _dialogEngine;
        
        [Inject]
        private NetworkService _networkService;

        protected override void OnStart()
        {
            var loader = _networkService.GetDialogs();
            loader.Completed += UrlLoaderOnCompleted;
            loader.Failed += LoaderOnFailed;
        }

        private void LoaderOnFailed(UrlLoader<GetDialogsResponse> loader, string s)
        {
            loader.Completed -= UrlLoaderOnCompleted;
            loader.Failed -= LoaderOnFailed;
            ErrorInfo = new InitializeErrorInfo($"InitDialogEngine is Failed {s}");
            InvokeFailed();
        }

        private void UrlLoaderOnCompleted(UrlLoader<GetDialogsResponse> loader)
        {
            loader.Completed -= UrlLoaderOnCompleted;
            loader.Failed -= LoaderOnFailed;
            // A response that arrives but carries an error fails the task the same way a failed
            // request does, and the engine is left without dialogs.
            if (loader.Response.HasError)
            {
                ErrorInfo = new InitializeErrorInfo($"InitDialogEngine is Failed {loader.Response.error}");
                InvokeFailed();
                return;
            }

            // The result text is a JSON object mapping each dialog graph id to its list of
            // dialogs, keyed the same way quest definitions name their graphs.
            var dialogs = JsonConvert.DeserializeObject<Dictionary<string, List<DialogData>>>(loader.Response.result);
            
            _dialogEngine.Init(dialogs);

            InvokeCompleted();
        }
    }
}
