/*
 * Base view model giving subclasses three hooks. OnPostInject runs once injection completes,
 * OnViewReady runs from ProcessViewReady, and OnBeforeViewClosed runs from
 * ProcessBeforeViewClosed; AView calls those two on readiness and on Close.
 */
using Zenject;

namespace Ui.Base
{
    public abstract class AViewModel : IViewModel
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public void ProcessViewReady()
        {
            OnViewReady();
        }

        public void ProcessBeforeViewClosed()
        {
            OnBeforeViewClosed();
        }

        [Inject]
        private void PostInject()
        {
            OnPostInject();
        }

        protected virtual void OnPostInject()
        {
        }

        protected virtual void OnViewReady()
        {
        }

        protected virtual void OnBeforeViewClosed()
        {
        }
    }
}
