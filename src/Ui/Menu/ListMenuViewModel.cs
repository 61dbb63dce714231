/*
 * Holds the menu's options; on Click it runs the chosen button's action and then raises
 * ClosingRequired, so every click closes the menu.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ui.Base;
using UnityEngine;

namespace Ui.Menu
{
    public class ListMenuViewModel : AViewModel
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action ClosingRequired = () => { };

        public RectTransform ContainerRectTransform { get; private set; }
        public string CaptionText { get; private set; }
        public IEnumerable<ListMenuViewOptions.ButtonParameters> ButtonsParameters { get; private set; }

        public void SetViewOptions(ListMenuViewOptions viewOptions)
        {
            ButtonsParameters = viewOptions.ButtonsParameters;
            CaptionText = viewOptions.CaptionText;
            ContainerRectTransform = viewOptions.ContainerRectTransform;
        }

        public void Click(int index)
        {
            // ButtonsParameters is enumerated anew here, so it must give the same items in the
            // same order; an index outside it throws.
            ButtonsParameters.ToList()[index].ClickAction();
            ClosingRequired();
        }
    }
}
