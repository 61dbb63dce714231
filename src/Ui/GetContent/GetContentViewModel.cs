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
        private GetContentViewOptions _options;

        private IObtainer _obtaining;

        public event Action CloseRequired = () => { };

        public IObtainableItem Item => _options.Item;
        public string SubtitleKey => _options.SubtitleKey;
        public List<IObtainer> Obtainers { get; private set; }

        /// <summary>
        /// The view hands on the options it was opened with, as the other windows' view models get theirs.
        /// </summary>
        public void SetViewOptions(GetContentViewOptions options)
        {
            _options = options;
            Obtainers = Item.Obtainers.ToList();
        }

        public void Obtain(IObtainer obtainer)
        {
            // Each choice is handed on, also while an earlier one has not reported: a refused one never does.
            Release();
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
