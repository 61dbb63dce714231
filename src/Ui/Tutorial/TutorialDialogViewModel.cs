/*
 * Holds the dialog data passed in through the view options and exposes it to the view as sprites,
 * localization keys and a position. Sprites are resolved through the ImageManager on every read.
 */
using System;
using Assets.Scripts.Services;
using Services.Tutorial;
using Ui.Base;
using UnityEngine;
using WebSocketSharp;
using Zenject;

namespace Ui.Tutorial
{
    public class TutorialDialogViewModel : AViewModel
    {
        public event Action Redraw = delegate {  };
        public event Action Close = delegate {  };

        [Inject]
        private ImageManager _imageManager;

        private TutorialDialogData _dialogData;

        protected override void OnPostInject()
        {
        }

        /// <summary>
        /// Must be called before any property is read, since every property dereferences
        /// _dialogData. It then raises Redraw so the view draws the new data.
        /// </summary>
        public void SetViewOptions(TutorialDialogViewOptions viewOptions)
        {
            _dialogData = viewOptions.DialogData;
            Redraw();
        }

        public Sprite NpcSprite => _imageManager.GetSprite(ImageManager.SpriteType.NpcImages, _dialogData.Icon);
        public bool IsNpcImageFlipped => _dialogData.IconFlip;
        public string MessageTextKey => _dialogData.Description;
        public string ButtonKey => _dialogData.ButtonDescription;
        public Vector3 Position => _dialogData.Position;
        /// <summary>
        /// A null or empty button text means the dialog has no button.
        /// </summary>
        public bool HasButton => !_dialogData.ButtonDescription.IsNullOrEmpty();

        /// <summary>
        /// Null when no additional image name is set, which the view treats as a signal to hide the
        /// image.
        /// </summary>
        public Sprite AdditionalImageSprite
        {
            get
            {
                Sprite additionalSprite = null;

                if (!string.IsNullOrEmpty(_dialogData.AdditionalImageName))
                {
                    additionalSprite = _imageManager.GetSprite(ImageManager.SpriteType.DanceTutorialImages, _dialogData.AdditionalImageName);
                }

                return additionalSprite;
            }
        }

        protected override void OnBeforeViewClosed()
        {
        }
    }
}
