using System;
using System.Collections.Generic;
using System.Linq;
using Services.StuffObtainigService;
using Ui.Base;
using Zenject;

namespace Ui.GetContent
{
    /// <summary>
    /// The ways to get an item: each obtainer (buy for recyclate, from a bundle, an event, a gift
    /// or a collection); the window closes once one has got it.
    /// </summary>
    public class GetContentViewModel : AViewModel
    {
        [Inject] private IViewOptions _viewOptions;

        private IObtainer _obtaining;

        public event Action CloseRequired = () => { };

        private GetContentViewOptions Options => (GetContentViewOptions) _viewOptions;

        public IObtainableItem Item => Options.Item;
        public string SubtitleKey => Options.SubtitleKey;
        public List<IObtainer> Obtainers { get; private set; }

        protected override void OnPostInject()
        {
            Obtainers = Item.Obtainers.ToList();
        }

        public void Obtain(IObtainer obtainer)
        {
            if (_obtaining != null)
            {
                return;
            }

            _obtaining = obtainer;
            obtainer.Processed += OnProcessed;
            obtainer.Canceled += OnCanceled;
            obtainer.Obtain();
        }

        protected override void OnBeforeViewClosed()
        {
            Release();
        }

        private void OnProcessed()
        {
            Release();
            CloseRequired();
        }

        private void OnCanceled()
        {
            Release();
        }

        private void Release()
        {
            if (_obtaining == null)
            {
                return;
            }

            _obtaining.Processed -= OnProcessed;
            _obtaining.Canceled -= OnCanceled;
            _obtaining = null;
        }
    }
}
