/*
 * Inspector-filled record for one HUD button: its type, the button and image, a handler taking a
 * bool, and optional enabled and disabled materials, each with its own override flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Mainscreen
{
    public class HudButtonData : MonoBehaviour 
    {
        public ButtonTypesEnum ButtonType;
        public Button          Button;
        public Image           Image;
        public Action<bool>    Handler;
        public bool            OverrideEnabledMaterial;
        public Material        EnabledMaterial;
        public bool            OverrideDisabledMaterial;
        public Material        DiasabledMaterial;
    }
}
