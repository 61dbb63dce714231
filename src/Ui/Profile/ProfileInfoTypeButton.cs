/*
 * A selector button that carries the profile tab it stands for, set in the inspector and read by
 * ProfileView when the selection changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Ui.Utils;

namespace Ui.Profile
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public sealed class ProfileInfoTypeButton : SelectableButton
    {
        [SerializeField] private ProfileInfoType _profileInfoType;

        public ProfileInfoType ProfileInfoType
        {
            get { return _profileInfoType; }
        }
    }
}
