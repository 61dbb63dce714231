/*
 * Carries the id of the character whose profile ProfileView shows; ProfileViewModel.SetViewOptions
 * reads it when the view opens.
 */
using Ui.Base;

namespace Ui.Profile
{
    public sealed class ProfileViewOptions : IViewOptions
    {
        public ProfileViewOptions(int characterId) {
            CharacterId = characterId;
        }

        public int CharacterId { get; private set; }
    }
}
