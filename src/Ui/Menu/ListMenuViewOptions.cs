/*
 * Options passed when opening the list menu: a caption, the buttons in display order, and the rect
 * whose bottom bounds the menu's position. Each ButtonParameters fixes a color, a localization key
 * for its text, and the action run when it is clicked.
 */
using System;
using System.Collections.Generic;
using Services.Dialogs;
using Ui.Base;
using UnityEngine;

namespace Ui.Menu
{
    public sealed class ListMenuViewOptions : IViewOptions
    {
        /// <summary>
        /// Readonly fixes only the reference; the sequence itself is enumerated again on each
        /// redraw and click.
        /// </summary>
        public readonly IEnumerable<ButtonParameters> ButtonsParameters;

        public ListMenuViewOptions(string captionText, IEnumerable<ButtonParameters> buttonsParameters,
            RectTransform containerRectTransform)
        {
            CaptionText = captionText;
            ButtonsParameters = buttonsParameters;
            ContainerRectTransform = containerRectTransform;
        }

        public string CaptionText { get; private set; }
        public RectTransform ContainerRectTransform { get; private set; }

        public class ButtonParameters
        {
            public ButtonParameters(ButtonColor color, string localizationKey, Action clickAction)
            {
                Color = color;
                LocalizationKey = localizationKey;
                ClickAction = clickAction;
            }

            public ButtonColor Color { get; private set; }
            public string LocalizationKey { get; private set; }
            public Action ClickAction { get; private set; }
        }
    }
}
