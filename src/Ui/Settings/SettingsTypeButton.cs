/*
 * Selectable button that exposes the settings type set on it in the inspector; it requires Image
 * and Button components on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using Ui.Utils;

namespace Ui.Settings
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public sealed class SettingsTypeButton : SelectableButton
    {
        [SerializeField]
        private SettingsType _settingsType;

        public SettingsType SettingsType { get { return _settingsType; } }
    }
}
