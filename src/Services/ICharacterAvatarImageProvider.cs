/*
 * Supplies avatar sprites by character id, optionally with a uri and a gender, and refreshes the
 * player's own avatar.
 */
using Map.Objects.Characters;
using UnityEngine;

namespace Services
{
    public interface ICharacterAvatarImageProvider
    {
        Sprite GetAvatar(int characterId, string uri, CharacterGender gender);
        Sprite GetAvatar(int characterId);
        void UpdateMyCharacterAvatar();
    }
}
