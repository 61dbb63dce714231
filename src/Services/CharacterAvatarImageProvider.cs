/*
 * Gives out avatar sprites per character id at once and fills them in later. A new sprite is made
 * from a gender-based default image and cached, and its texture is overwritten in place when the
 * download from the character's avatar URI finishes, so anyone holding the sprite sees the change.
 * The player's own avatar is rendered by AvatarCameraComponent into its cached texture and then
 * uploaded as PNG. Multiplayer avatar updates trigger a fresh download for cached characters. Both
 * subscriptions are removed when the main scene is about to be destroyed.
 */
using System.Collections.Generic;
using Map.Objects.Characters;
using Services;
using Services.Network;
using UnityEngine;
using Utils.Network;

namespace Services
{
    public class CharacterAvatarImageProvider : ICharacterAvatarImageProvider
    {
        /// <summary>
        /// Every created sprite texture is 250x250. Copying a default image with SetPixels assumes
        /// it has the same pixel count.
        /// </summary>
        private const int AvatarTextureWidht = 250;
        private const int AvatarTextureHeight = 250;

        private readonly AvatarCameraComponent _avatarCameraComponet;
        private readonly NetworkService _networkService;
        private readonly CharacterStateService _characterStateService;
        private readonly CharacterStatsService _characterStatsService;
        private readonly Common.ResourceProvider _resourceProvider;
        private readonly MultiplayerService _multiplayerService;
        private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
        /// <summary>
        /// Sprites are never replaced once added, only their textures are rewritten, so a sprite
        /// handed out earlier keeps showing the latest image.
        /// </summary>
        private readonly Dictionary<int, Sprite> _avatarSprites = new Dictionary<int, Sprite>();
        /// <summary>
        /// Lets the completion handler find the character for a finished download. If two
        /// characters share a URI, the later assignment wins.
        /// </summary>
        private readonly Dictionary<string, int> _characterIdsByAvatarUri = new Dictionary<string, int>();

        public CharacterAvatarImageProvider(CharacterStateService characterStateService,
            AvatarCameraComponent avatarCameraComponent, NetworkService networkService,
            CharacterStatsService characterStatsService, Common.ResourceProvider resourceProvider,
            MultiplayerService multiplayerService, MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal)
        {
            _resourceProvider = resourceProvider;
            _multiplayerService = multiplayerService;
            _mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;
            _characterStatsService = characterStatsService;
            _networkService = networkService;
            _avatarCameraComponet = avatarCameraComponent;
            _characterStateService = characterStateService;

            // Subscribing in the constructor is balanced only by the scene-destroy signal, which
            // calls Unsubscribe.
            Subscribe();
        }

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.AvatarImageUpdated += MultiplayerServiceOnAvatarImageUpdated;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.AvatarImageUpdated -= MultiplayerServiceOnAvatarImageUpdated;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Ignores characters whose sprite has not been requested yet. The completion handler
        /// indexes _avatarSprites directly and would throw for them.
        /// </summary>
        private void MultiplayerServiceOnAvatarImageUpdated(AvatarImageData avatarImageData)
        {
            if (!_avatarSprites.ContainsKey(avatarImageData.Cid))
            {
                return;
            }

            DownloadAvatar(avatarImageData.AvatarUri, avatarImageData.Cid);
        }

        /// <summary>
        /// The first call caches a copy of the default image for the character's gender and starts
        /// a download from the AvatarUri in the stats. Later calls return the cached sprite without
        /// downloading again.
        /// </summary>
        public Sprite GetAvatar(int characterId)
        {
            if (!_avatarSprites.TryGetValue(characterId, out Sprite avatarSprite))
            {
                avatarSprite = CreateSprite(GetDefaultSprite(characterId).texture);
                _avatarSprites.Add(characterId, avatarSprite);

                DownloadAvatar(characterId);
            }

            return avatarSprite;
        }

        /// <summary>
        /// Use this variant when the caller already has the URI and gender, which avoids the stats
        /// lookup. For a cached character both arguments are ignored.
        /// </summary>
        public Sprite GetAvatar(int characterId, string uri, CharacterGender gender)
        {
            if (!_avatarSprites.TryGetValue(characterId, out Sprite avatarSprite))
            {
                avatarSprite = CreateSprite(GetDefaultSprite(gender).texture);
                _avatarSprites.Add(characterId, avatarSprite);

                if (!string.IsNullOrEmpty(uri))
                {
                    DownloadAvatar(uri, characterId);
                }
            }

            return avatarSprite;
        }

        /// <summary>
        /// Any gender other than Female falls back to the male default.
        /// </summary>
        private Sprite GetDefaultSprite(CharacterGender gender)
        {
            return gender != CharacterGender.Female
                ? _resourceProvider.MaleAvatar
                : _resourceProvider.FemaleAvatar;
        }

        private Sprite GetDefaultSprite(int characterId)
        {
            var gender = _characterStatsService.GetCharacterStats(characterId).Gender;
            return GetDefaultSprite(gender);
        }

        /// <summary>
        /// Centre pivot, and the rect covers the whole 250x250 texture. Without a default texture,
        /// this code leaves the pixels as the new Texture2D has them.
        /// </summary>
        private Sprite CreateSprite(Texture2D textureDefault = null)
        {
            var texture = new Texture2D(AvatarTextureWidht, AvatarTextureHeight);

            if (textureDefault != null)
            {
                texture.SetPixels(textureDefault.GetPixels());
                texture.Apply();
            }

            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Makes sure the own sprite exists, then hands its texture to the camera component. The
        /// upload happens in the callback passed to UpdateAvatar, after the component has handled
        /// the texture.
        /// </summary>
        public void UpdateMyCharacterAvatar()
        {
            if (!_avatarSprites.TryGetValue(_characterStateService.CharacterId, out Sprite sprite))
            {
                sprite = CreateSprite();
                _avatarSprites.Add(_characterStateService.CharacterId, sprite);
            }

            _avatarCameraComponet.UpdateAvatar(sprite.texture, () =>
            {
                UploadAvatar(sprite.texture);
            });
        }

        private void UploadAvatar(Texture2D texture)
        {
            var image = texture.EncodeToPNG(); 
           _networkService.UploadAvatar(image);
        }

        private void DownloadAvatar(int characterId)
        {
            var avatarUri = _characterStatsService.GetCharacterStats(characterId).AvatarUri;
            DownloadAvatar(avatarUri, characterId);
        }

        /// <summary>
        /// A null or empty URI leaves the default image in place. The URI-to-character entry is
        /// recorded before the request starts, so the completion handler can resolve it.
        /// </summary>
        private void DownloadAvatar(string avatarUri, int characterId)
        {
            if (string.IsNullOrEmpty(avatarUri))
            {
                return;
            }

            _characterIdsByAvatarUri[avatarUri] = characterId;
            var request = _networkService.DownloadImage(avatarUri);
            request.Completed += AvatarTextureRequestOnCompleted;
        }

        /// <summary>
        /// Finds the character by the request URL, which must equal the URI recorded in
        /// DownloadAvatar. It resizes the cached texture to the downloaded size, copies the pixels,
        /// and applies them so the change reaches the GPU.
        /// </summary>
        private void AvatarTextureRequestOnCompleted(UrlLoader<Texture2D> urlLoader)
        {
            var characterId = _characterIdsByAvatarUri[urlLoader.Request.Url];
            var sprite = _avatarSprites[characterId];
            sprite.texture.Resize(urlLoader.Response.width, urlLoader.Response.height);
            sprite.texture.SetPixels(urlLoader.Response.GetPixels());
            sprite.texture.Apply(); 
        }
    }
}
