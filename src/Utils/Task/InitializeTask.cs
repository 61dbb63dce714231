/*
 * Base for initialization steps that report their start and outcome through the injected
 * _grafanaService. Start logs the concrete class name and then runs the subclass's OnStart. The
 * subclass finishes by calling InvokeCompleted or InvokeFailed, which log the result under the
 * same name and raise Completed or Failed. ErrorInfo starts with the no-connection header, message
 * and button strings and can be replaced before the task fails.
 */
using Services;
using System;
using Ui;
using Ui.YesNoDialog;
using Zenject;

namespace Utils.Task
{
    public class InitializeErrorInfo
    {
        public readonly string Error;
        public readonly string ErrorHeaderText;
        public readonly string ErrorMessageText;
        public readonly string ErrorButtonText;
        public readonly YesNoDialogViewOptions.ButtonPressedDelegate ButtonPressed;

        /// <summary>
        /// This short form keeps only the error string and leaves the dialog texts and the callback
        /// null.
        /// </summary>
        public InitializeErrorInfo(string error) { Error = error; }

        public InitializeErrorInfo(
            string error,
            string errorHeaderText,
            string errorMessageText,
            string errorButtonText,
            YesNoDialogViewOptions.ButtonPressedDelegate buttonPressed) : this(error)
        {
            ErrorHeaderText = errorHeaderText;
            ErrorMessageText = errorMessageText;
            ErrorButtonText = errorButtonText;
            ButtonPressed = buttonPressed;
        }
    }

    public abstract class InitializeTask : IInitializeTask<InitializeErrorInfo>
    {
        /// <summary>
        /// This field is filled by Zenject field injection, so Start and both Invoke methods need
        /// the task to have been injected first.
        /// </summary>
        [Inject] GrafanaService _grafanaService;

        private readonly YesNoDialogViewOptions.ButtonPressedDelegate _buttonPressed;

        /// <summary>
        /// The empty default handlers let Completed and Failed be raised without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action<IInitializeTask<InitializeErrorInfo>> Completed = a => { };
        public event Action<IInitializeTask<InitializeErrorInfo>> Failed = a => { };

        public InitializeErrorInfo ErrorInfo { get; set; }

        private readonly string _errorHeaderText = "alert_title_no_connection";
        private readonly string _errorMessageText = "alert_description_no_connection";
        private readonly string _errorButtonText = "alert_button_no_connection_ok";

        public InitializeTask()
        {
            ErrorInfo = new InitializeErrorInfo(string.Empty, _errorHeaderText, _errorMessageText, _errorButtonText, _buttonPressed);
        }

        public void Start()
        {
            _grafanaService.LogInitQueueTaskStarted(GetType().Name);
            OnStart();
        }

        protected virtual void OnStart()
        {

        }

        /// <summary>
        /// Uses GetType().Name, so the log names the concrete subclass rather than InitializeTask.
        /// </summary>
        public void InvokeCompleted()
        {
            _grafanaService.LogInitQueueTaskFinished(GetType().Name, true);
            Completed(this);
        }

        public void InvokeFailed()
        {
            _grafanaService.LogInitQueueTaskFinished(GetType().Name, false);
            Failed(this);
        }
    }
}
