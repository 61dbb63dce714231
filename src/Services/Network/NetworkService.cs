/*
 * Builds the client's HTTP calls to its game server and to a few outside addresses, and returns
 * each as a typed UrlLoader that the caller waits on and reads. Most methods follow one path:
 * GetSignedRequest makes a POST to the configured base URL plus an endpoint and adds publicId,
 * sessionId and ver. The method then adds its own form fields, creates a UrlLoader with a null
 * argument, calls Load on it and returns it. Session start-up goes another way: CreateKeyPair and
 * StartNewSession post unsigned requests, and StartNewSession proves the user with an HMAC-SHA1 of
 * a formatted string keyed by the token. Signed requests read the auth service's user and session
 * ids each time they are built, so they carry whatever values it holds at that moment. A static
 * window shower, set through injection, lets static code show the invalid-version window.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Utils;
using DanceBattle.DataRefreshers.Networking.DataGetters;
using DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter;
using Facebook.Unity;
using Map.Objects.Characters;
using Map.Objects.Static;
using Network;
using Network.Responses;
using Npc;
using Services.Location;
using Services.Network.Responses;
using Services.StuffObtainigService;
using Skinning.BodyParts;
using Skinning.Clothes;
using Ui.Chat;
using UnityEngine;
using Utils;
using Utils.Network;
using Zenject;
using CharacterGender = Map.Objects.Characters.CharacterGender;

namespace Services.Network
{
    /// <summary>
    /// Holds no per-call state; each method builds a fresh request and loader, so calls do not
    /// depend on each other here beyond the injected config and auth values they read.
    /// </summary>
    public class NetworkService : INetworkService
    {
        /// <summary>
        /// Gives the server base URL that every relative endpoint is appended to, and the public
        /// version string sent as "ver".
        /// </summary>
        [Inject]
        private ApplicationConfig _applicationConfig;
        
        /// <summary>
        /// Supplies UserId, Token and SessionId; these are read when each request is built, not
        /// cached, so later changes show up in later requests.
        /// </summary>
        [Inject]
        private AuthService _authData;

        /// <summary>
        /// Static, so one value is shared by all instances and by the static
        /// ShowInvalidVersionWindow; it stays null until some instance has run OnPostinject.
        /// </summary>
        [Inject] 
        private static ZeroSceneWindowShower _zeroSceneWindowShower { get; set; }

        /// <summary>
        /// Injection callback that copies the injected shower into the static property, so static
        /// callers can reach it without an instance.
        /// </summary>
        [Inject]
        void OnPostinject(ZeroSceneWindowShower zeroSceneWindowShower)
        {
            // The last instance to be injected wins, because each one overwrites the same static
            // value.
            _zeroSceneWindowShower = zeroSceneWindowShower;
        }

        /// <summary>
        /// Returns the HMAC-SHA1 of buffer keyed by key, as lowercase hex: the 20-byte hash becomes
        /// 40 characters.
        /// </summary>
        private static string GetSha1String(string key, string buffer)
        {
            // Both strings are encoded as UTF-8, so non-ASCII user ids or tokens sign as
            // multi-byte sequences and the server must encode them the same way for the signatures
            // to match.
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var bufferBytes = Encoding.UTF8.GetBytes(buffer);

            // The using block disposes the HMAC object, which holds key material, once the hash is
            // taken.
            using (var h = new HMACSHA1(keyBytes))
            {
                var bytes = h.ComputeHash(bufferBytes);
                var builder = new StringBuilder();
                foreach (var b in bytes)
                {
                    // "x2" writes each byte as two lowercase hex digits with a leading zero, e.g.
                    // byte 10 gives "0a" and byte 255 gives "ff", so the output length is always
                    // twice the hash length.
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Static entry point; calling it before any instance has been injected dereferences a null
        /// static property and throws NullReferenceException.
        /// </summary>
        public static void ShowInvalidVersionWindow(string text)
        {
            _zeroSceneWindowShower.ShowInvalidVersionWindow(text);
        }

        /// <summary>
        /// Sends a GET with no session fields, so it can run before a session exists.
        /// </summary>
        public UrlLoader<GetAssetsRevisionResponse> GetAssetsRevision()
        {
            // Has no trailing slash, unlike the "auth/get_session/" path StartNewSession posts to;
            // the base URL is joined by plain concatenation, so the slash matters.
            var endpoint = "auth/get_session";
            var request = new UrlRequest(
                _applicationConfig.Servers.NetworkBaseUrl + endpoint, UrlRequestMethod.GET
            );

            // The null constructor argument plus an explicit Load call is the pattern used by most
            // methods here; the dance-battle methods near the end differ.
            var loader = new UrlLoader<GetAssetsRevisionResponse>(null);
            loader.Load(request);

            return loader;
        }
        
        /// <summary>
        /// Unsigned POST that sends only the client's clock; the response type is what the caller
        /// reads the key pair from.
        /// </summary>
        public UrlLoader<CreateKeyPairResponse> CreateKeyPair()
        {
            var endpoint = "auth/get_token/";
            var request = new UrlRequest(
                _applicationConfig.Servers.NetworkBaseUrl + endpoint, UrlRequestMethod.POST
            );

            // DateTime.ToString() with no format uses the current culture's default pattern, so
            // the text sent varies with device locale.
            request.AddField("local_time", DateTime.UtcNow.ToString());

            var loader = new UrlLoader<CreateKeyPairResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Convenience overload that fills in the standard session endpoint, the stored user id and
        /// token, the store version and the sign template.
        /// </summary>
        public UrlLoader<StartNewSessionResponse> StartNewSession()
        {
            // The template "POST get_session {0}" with user id 42 becomes "POST get_session 42",
            // and that string is what gets signed.
            return StartNewSession(
                    "auth/get_session/",
                    _authData.UserId,
                    _authData.Token,
                    _applicationConfig.Version.StorePublicVersion,
                    "POST get_session {0}");
        }

        /// <summary>
        /// Generalised session start: endpoint, identity, version and sign template are all
        /// parameters, so a caller can sign a different message or target another endpoint with the
        /// same scheme.
        /// </summary>
        public UrlLoader<StartNewSessionResponse> StartNewSession(string endpoint, string userId, string token, string version, string signDataFormatter)
        {
            // signDataFormatter must contain a {0} placeholder for the user id; a template without
            // it signs the fixed text alone, and one with {1} or higher throws FormatException.
            var signData = string.Format(signDataFormatter, userId);

            var request = new UrlRequest(
                _applicationConfig.Servers.NetworkBaseUrl + endpoint, UrlRequestMethod.POST
            );

            // The user id goes out twice in effect: once plainly as publicId and once inside the
            // signed text, so the server can recompute the same signature.
            request.AddField("publicId", userId);
            request.AddField("ver", version);
            // The token is the HMAC key and is never sent itself; only the hex digest goes in the
            // "sign" field.
            request.AddField("sign", GetSha1String(token, signData));

            // The loader is started before it is returned, so the request is already in flight
            // when the caller gets it.
            var loader = new UrlLoader<StartNewSessionResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Posts to an absolute translation address instead of the configured base URL and adds no
        /// session fields, so it needs neither config nor auth state.
        /// </summary>
        public UrlLoader<TranslateResult> RequestTranslate(string text, string language)
        {
            const string endpoint = "http://translator.example/api/temporaryTranslator/translate_unauthorized";
            var request = new UrlRequest(endpoint, UrlRequestMethod.POST);

            request.AddField("to", language);
            request.AddField("text", text);

            var loader = new UrlLoader<TranslateResult>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Builds the request with GetRequest and only the "ver" field, skipping publicId and
        /// sessionId, so it works before login.
        /// </summary>
        public UrlLoader<CheckVersionResponse> CheckVersion(string version)
        {
            var parameters = new Dictionary<string, string>
            {
                {"ver", version}
            };
            // GetRequest always uses POST, even though the name suggests a GET.
            var request = GetRequest("auth/version", parameters);

            var loader = new UrlLoader<CheckVersionResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Requests definitions for specific type names; each name becomes an indexed "oids" field.
        /// </summary>
        public UrlLoader<GetStaticObjectsDefinitionsResponse> GetObjectDefinition(params string[] typeNames)
        {
            // An empty list is rejected before any request is built; a null array passed
            // explicitly throws NullReferenceException on Length instead.
            if (typeNames.Length == 0)
            {
                throw new ArgumentException("typeNames should be non-empty array");
            }

            var request = GetSignedRequest("api/object/get_definition");
            for (int i = 0; i < typeNames.Length; i++)
            {
                // Indices follow array order: ("chair", "table") gives oids[0]=chair and
                // oids[1]=table.
                request.AddField(string.Format("oids[{0}]", i), typeNames[i]);
            }

            var loader = new UrlLoader<GetStaticObjectsDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// This and the clothes, body-part and collection definition methods post to the same
        /// endpoint; only the "type" field ("object", "subject", "bodyPart", "collection") selects
        /// what comes back.
        /// </summary>
        public UrlLoader<GetStaticObjectsDefinitionsResponse> GetObjectsDefinitions()
        {
            var request = GetSignedRequest("api/items/get_definitions");
            // The value here is "object", and the reply is parsed as static object definitions,
            // the same type GetObjectDefinition returns.
            request.AddField("type", "object");

            var loader = new UrlLoader<GetStaticObjectsDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Clothes are requested with type "subject", not a clothes-named value.
        /// </summary>
        public UrlLoader<GetClothesDefinitionsResponse> GetClothesDefinitions()
        {
            var request = GetSignedRequest("api/items/get_definitions");
            request.AddField("type", "subject");

            var loader = new UrlLoader<GetClothesDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same shared endpoint with type "bodyPart"; the reply is parsed as body-part definitions.
        /// </summary>
        public UrlLoader<GetBodyPartDefinitionsResponse> GetBodyPartDefinitions()
        {
            var request = GetSignedRequest("api/items/get_definitions");
            request.AddField("type", "bodyPart");

            var loader = new UrlLoader<GetBodyPartDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }
        
        /// <summary>
        /// Signed POST with no extra fields; the gift list comes from the session identity alone.
        /// </summary>
        public UrlLoader<GiftDefinitionsResponse> GetGiftDefinitions()
        {
            var request = GetSignedRequest("api/init/gifts");

            var loader = new UrlLoader<GiftDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches the character presets; their ids are what SetCharacterInitialData sends as
        /// "preset" and SaveCharacterClothes sends as "pid".
        /// </summary>
        public UrlLoader<GetPresetsDefinitionsResponse> GetPresetsDefinitions()
        {
            var request = GetSignedRequest("api/character/presets");

            var loader = new UrlLoader<GetPresetsDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends the name as given; no length or emptiness check is made on the client side.
        /// </summary>
        public UrlLoader<OkResponse> SetCharacterName(string characterName)
        {
            var request = GetSignedRequest("api/character/name");
            request.AddField("name", characterName);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Wall and floor setters share one shape, an item id plus a pattern id, and differ only in
        /// endpoint.
        /// </summary>
        public UrlLoader<OkResponse> SetWalls(string itemId, string patternId)
        {
            var request = GetSignedRequest("api/object/set_wall");
            request.AddField("itemId", itemId);
            request.AddField("patternId", patternId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same fields as SetWalls, posted to the floor endpoint.
        /// </summary>
        public UrlLoader<OkResponse> SetFloor(string itemId, string patternId)
        {
            var request = GetSignedRequest("api/object/set_floor");
            request.AddField("itemId", itemId);
            request.AddField("patternId", patternId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }


        /// <summary>
        /// Sends the location type and numeric id; ShowLocation sends the same pair to a different
        /// endpoint and parses the same response type.
        /// </summary>
        public UrlLoader<VisitLocationResponse> VisitLocation(LocationSpecifier locationSpecifier)
        {
            var request = GetSignedRequest("api/location/multiplayer/visit");
            request.AddField("locType", locationSpecifier.Type);
            // The id is converted with ToString, so the server receives its decimal text.
            request.AddField("locId", locationSpecifier.Id.ToString());

            var loader = new UrlLoader<VisitLocationResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same fields and response type as VisitLocation but a "get_location" endpoint, so it
        /// fetches a location's data through a separate call from visiting it.
        /// </summary>
        public UrlLoader<VisitLocationResponse> ShowLocation(LocationSpecifier locationSpecifier)
        {
            var request = GetSignedRequest("api/location/multiplayer/get_location");
            request.AddField("locType", locationSpecifier.Type);
            request.AddField("locId", locationSpecifier.Id.ToString());

            var loader = new UrlLoader<VisitLocationResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// The wishlist methods all return GetWishedItemsResponse, so each change gives back a
        /// wishlist reply for the caller to read.
        /// </summary>
        public UrlLoader<GetWishedItemsResponse> GetWishedItems(int characterId)
		{
			var request = GetSignedRequest("api/wishlist/get");
            request.AddField("сid", characterId.ToString());

			var loader = new UrlLoader<GetWishedItemsResponse>(null);
			loader.Load(request);

			return loader;
        }

        /// <summary>
        /// Adds an item to a numbered slot: "sid" carries the item id and "slot_id" the slot.
        /// </summary>
        public UrlLoader<GetWishedItemsResponse> AddWishedItem(string itemId, string slotId)
        {
            var request = GetSignedRequest("api/wishlist/add");
            request.AddField("sid", itemId);
            request.AddField("slot_id", slotId);

			var loader = new UrlLoader<GetWishedItemsResponse>(null);
			loader.Load(request);

			return loader;
        }

        /// <summary>
        /// Sends only the slot, so which character it applies to comes from the signed session
        /// fields.
        /// </summary>
        public UrlLoader<GetWishedItemsResponse> CollectWishedItem(string slotId)
        {
            var request = GetSignedRequest("api/wishlist/collect");
            request.AddField("slot_id", slotId);

			var loader = new UrlLoader<GetWishedItemsResponse>(null);
			loader.Load(request);

			return loader;
        }

        /// <summary>
        /// Donating names both the receiving character and the slot being filled.
        /// </summary>
        public UrlLoader<GetWishedItemsResponse> DonateWishedItem(int characterId, string slotId)
        {
            var request = GetSignedRequest("api/wishlist/donate");
            request.AddField("сid", characterId.ToString());
            request.AddField("slot_id", slotId);

			var loader = new UrlLoader<GetWishedItemsResponse>(null);
			loader.Load(request);

			return loader;
        }
		
		/// <summary>
		/// Sends only the character id to the flush endpoint.
		/// </summary>
		public UrlLoader<GetWishedItemsResponse> FlushWishedItems(int characterId)
		{
			var request = GetSignedRequest("api/wishlist/flush");
            request.AddField("сid", characterId.ToString());

			var loader = new UrlLoader<GetWishedItemsResponse>(null);
			loader.Load(request);

			return loader;
        }

        /// <summary>
        /// Fetches every department's office data in one call; the slot numbers used by the office
        /// methods below index into that data.
        /// </summary>
        public UrlLoader<GetDepartmentsResponse> GetDepartments()
        {
	        var request = GetSignedRequest("api/office/all_info");

	        var loader = new UrlLoader<GetDepartmentsResponse>(null);
	        loader.Load(request);

	        return loader;
        }

        /// <summary>
        /// Boost, start and collect all identify a task by department and slot; keep the department
        /// string and slot number consistent with GetDepartments data.
        /// </summary>
        public UrlLoader<OkResponse> BoostTask(string department, int slot)
        {
	        var request = GetSignedRequest("api/office/boost");
	        request.AddField("dep", department);
	        request.AddField("slot", slot.ToString());

	        var loader = new UrlLoader<OkResponse>(null);
	        loader.Load(request);

	        return loader;
        }
        //api/office/start
		public UrlLoader<OkResponse> StartTask(string dep, int slot)
		{
			// Same two fields as BoostTask, in the same department-then-slot parameter order.
			var request = GetSignedRequest("api/office/start");
			request.AddField("dep", dep);
			request.AddField("slot", slot.ToString());

			var loader = new UrlLoader<OkResponse>(null);
			loader.Load(request);

			return loader;
        }

        /// <summary>
        /// Takes slot before department, the reverse of BoostTask and StartTask, so positional
        /// callers must watch the order even though the fields sent are the same.
        /// </summary>
        public UrlLoader<OkResponse> CollectReward(int slot, string dep)
        {
            var request = GetSignedRequest("api/office/collect");
            request.AddField("slot", slot.ToString());
            request.AddField("dep", dep);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

		/// <summary>
		/// Batch lookup of other characters; rejects an empty list before any request is built, as
		/// GetObjectDefinition does.
		/// </summary>
		public UrlLoader<GetCharacterStateResponse> GetCharacterStates(params int[] characterIds)
        {
            if (characterIds.Length == 0)
            {
                throw new ArgumentException("characterIds should be non-empty array");
            }

            var request = GetSignedRequest("api/character/get");
            for (int i = 0; i < characterIds.Length; i++)
            {
                // Ids are sent as cids[0], cids[1], … in array order, e.g. (7, 12) gives cids[0]=7
                // and cids[1]=12.
                request.AddField(string.Format("cids[{0}]", i), characterIds[i].ToString());
            }

            var loader = new UrlLoader<GetCharacterStateResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// No id is sent; the signed session identifies whose character comes back.
        /// </summary>
        public UrlLoader<GetMyCharacterStateResponse> GetMyCharacterState()
        {
            var request = GetSignedRequest("api/character/my");

            var loader = new UrlLoader<GetMyCharacterStateResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Creates the character from a gender and a preset, and the reply is parsed as the
        /// caller's full character state, so no separate GetMyCharacterState call is needed here.
        /// </summary>
        public UrlLoader<GetMyCharacterStateResponse> SetCharacterInitialData(CharacterInitialData characterInitialData)
        {
            var request = GetSignedRequest("api/character/create");
            // Male is sent as 1; every other gender value is sent as 0.
            request.AddField("sex", (characterInitialData.CharacterGender == CharacterGender.Male ? 1 : 0).ToString());
            request.AddField("preset", characterInitialData.PresetId);
            
            var loader = new UrlLoader<GetMyCharacterStateResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Saves worn clothes plus the preset id; a null collection is rejected before any request
        /// is built.
        /// </summary>
        public UrlLoader<OkResponse> SaveCharacterClothes(IEnumerable<ClothModel> clothes, int presetId)
        {
            if (clothes == null)
            {
                throw new ArgumentNullException("clothes");
            }

            // Only negatives are rejected, so presetId 0 passes.
            if (presetId < 0)
            {
                throw new ArgumentOutOfRangeException("presetId should be positive");
            }

            var request = GetSignedRequest("api/character/dress");

            foreach (var clothItem in clothes)
            {
                // The key is built from each item's definition id and the value is its pattern,
                // e.g. definition "shirt01" with pattern "red" gives sids[shirt01]=red; two items
                // with one definition id produce the same key twice.
                var key = string.Format("sids[{0}]", clothItem.Definition.Id);
                request.AddField(key, clothItem.Pattern);
            }

            request.AddField("pid", presetId.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Uses the same sids[definition id] = pattern encoding as SaveCharacterClothes, for body
        /// parts, with no preset field and no null check on the collection.
        /// </summary>
        public UrlLoader<OkResponse> SaveCharacterBody(IEnumerable<BodyPartModel> clothes)
        {
            var request = GetSignedRequest("api/character/set_body");
            
            foreach (var clothItem in clothes)
            {
                var key = string.Format("sids[{0}]", clothItem.Definition.Id);
                request.AddField(key, clothItem.Pattern);
            }

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Signed POST with no extra fields; the session decides whose inventory is returned.
        /// </summary>
        public UrlLoader<GetCharacterInventoryResponse> GetCharacterInventory()
        {
            var request = GetSignedRequest("api/character/get_inventory");

            var loader = new UrlLoader<GetCharacterInventoryResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Lists static objects owned by the session's character, again with no extra fields.
        /// </summary>
        public UrlLoader<GetOwnedStaticObjectsResponse> GetOwnedStaticObjects()
        {
            var request = GetSignedRequest("api/character/get_objects");

            var loader = new UrlLoader<GetOwnedStaticObjectsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// -1 is the sentinel for "my own profile": with the default, no cid is sent and the server
        /// has only the session identity to go on.
        /// </summary>
        public UrlLoader<GetCharacterProfileResponse> GetCharacterProfile(int cid = -1)
        {
            var request = GetSignedRequest("api/character/get_profile");

            // Any other value, including 0, is sent as the cid to fetch another character's
            // profile.
            if (cid != -1)
            {
                request.AddField("cid", cid.ToString());
            }
            
            var loader = new UrlLoader<GetCharacterProfileResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Coordinates go as nested form keys coords[x] and coords[y], the same encoding the object
        /// placement methods use.
        /// </summary>
        public UrlLoader<OkResponse> SaveCharacterPosition(int x, int y)
        {
            var request = GetSignedRequest("api/location/multiplayer/move");
            request.AddField("coords[x]", x.ToString());
            request.AddField("coords[y]", y.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Picks the endpoint from the chat type and sends the text; rcid matters only for private
        /// chat.
        /// </summary>
        public UrlLoader<OkResponse> SendChatMessage(ChatType chatType, string message, int rcid = -1)
        {
            // Null and empty messages both throw, before any endpoint is chosen or request built.
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            string endpoint;
            string errorMessage;
            // Private, local and global chats map to three different endpoints; any other ChatType
            // value throws instead of sending.
            switch (chatType)
            {
                case ChatType.Private:
                    endpoint = "ajax/send_message";
                    break;

                case ChatType.Local:
                    endpoint = "location_chat/send";
                    break;

                case ChatType.Global:
                    endpoint = "global_chat/send";
                    break;

                // endpoint is assigned in every non-throwing branch, which is what lets the
                // compiler accept its use below.
                default:
                    errorMessage = string.Format("unsupported chat category: {0}", chatType);
                    throw new ArgumentOutOfRangeException(errorMessage);
            }

            var request = GetSignedRequest(endpoint);

            // Only private messages carry rcid; if the caller leaves the default, -1 is sent as
            // the recipient.
            if (chatType == ChatType.Private)
            {
                request.AddField("rcid", rcid.ToString());
            }

            // The text field is added after rcid and after the session fields.
            request.AddField("text", message);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Marks as read the conversation with the given sender, sent in the same "rcid" field the
        /// private chat calls use.
        /// </summary>
        public UrlLoader<OkResponse> ReadMessages(int sender)
        {
            var request = GetSignedRequest("ajax/read_messages");
            request.AddField("rcid", sender.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Global and local chat lists need no parameters; the signed session decides scope.
        /// </summary>
        public UrlLoader<GetChatMessagesResponse> GetGlobalChatMessages()
        {
            var request = GetSignedRequest("global_chat/list");

            var loader = new UrlLoader<GetChatMessagesResponse>(null);
            loader.Load(request);

            return loader;
        }

        public UrlLoader<GetChatMessagesResponse> GetLocalChatMessages()
        {
            var request = GetSignedRequest("location_chat/list");

            var loader = new UrlLoader<GetChatMessagesResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches one private conversation, identified by the other character's id in "rcid".
        /// </summary>
        public UrlLoader<GetChatMessagesResponse> GetPrivateChatMessages(int rcid)
        {
            var request = GetSignedRequest("ajax/get_user_messages");
            request.AddField("rcid", rcid.ToString());

            var loader = new UrlLoader<GetChatMessagesResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Lists conversations; the reply is parsed with the same response type as message lists.
        /// </summary>
        public UrlLoader<GetChatMessagesResponse> GetConversations()
        {
            var request = GetSignedRequest("ajax/get_chats");

            var loader = new UrlLoader<GetChatMessagesResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Deletes given messages in one conversation; an empty messageIds array still sends the
        /// request with only rcid.
        /// </summary>
        public UrlLoader<OkResponse> DeleteMessages(int rcid, params int[] messageIds)
        {
            var request = GetSignedRequest("ajax/delete_message");
            request.AddField("rcid", rcid.ToString());
            // Ids go as messageIds[0], messageIds[1], … in argument order.
            for (int i = 0; i < messageIds.Length; i++)
            {
                request.AddField(string.Format("messageIds[{0}]", i), messageIds[i].ToString());
            }

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Deletes the whole conversation with rcid, as opposed to DeleteMessages, which removes
        /// chosen messages.
        /// </summary>
        public UrlLoader<OkResponse> DeleteConversation(int rcid)
        {
            var request = GetSignedRequest("ajax/delete_chat");
            request.AddField("rcid", rcid.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Lists lobbies for one location type; the type string is passed through unchanged.
        /// </summary>
        public UrlLoader<GetLobbiesResponse> GetLobbies(string locType)
        {
            var request = GetSignedRequest("api/location/multiplayer/lobby");
            request.AddField("locType", locType);

            var loader = new UrlLoader<GetLobbiesResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches event prices; CreateEvent sends soft and hard currency amounts as price fields.
        /// </summary>
        public UrlLoader<GetEventsPricingConfigResponse> GetEventsPricingConfig()
        {
            var request = GetSignedRequest("api/events/price");

            var loader = new UrlLoader<GetEventsPricingConfigResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Flattens the event data into form fields; every field is sent even if default.
        /// </summary>
        public UrlLoader<OkResponse> CreateEvent(EventCreateData eventCreateData)
        {
            var request = GetSignedRequest("api/events/create");
            request.AddField("title", eventCreateData.Title);
            request.AddField("members_type", eventCreateData.MembersType);
            request.AddField("visibility", eventCreateData.Visibility);
            request.AddField("type", eventCreateData.Type);
            request.AddField("duration", eventCreateData.Duration.ToString());
            request.AddField("level_limit", eventCreateData.LevelLimit.ToString());
            // Convert.ToInt32 turns the bool into 1 or 0, so the server gets "1" or "0" rather
            // than "True" or "False".
            request.AddField("boosted", Convert.ToInt32(eventCreateData.Boosted).ToString());
            request.AddField("loc_type", eventCreateData.LocType);
            request.AddField("seats", eventCreateData.Seats.ToString());
            // Nested keys price[soft_currency] and price[hard_currency] form one price object in
            // PHP-style form encoding.
            request.AddField("price[soft_currency]", eventCreateData.SoftCurrency.ToString());
            request.AddField("price[hard_currency]", eventCreateData.HardCurrency.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Lists events with no filter fields sent.
        /// </summary>
        public UrlLoader<GetEventsResponse> GetEvents()
        {
            var request = GetSignedRequest("api/events/list");

            var loader = new UrlLoader<GetEventsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Joins an event by id; LeaveEvent takes no id, so the event left is the one the session
        /// is in.
        /// </summary>
        public UrlLoader<OkResponse> JoinEvent(int id)
        {
            var request = GetSignedRequest("api/events/join");
            request.AddField("id", id.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends only the session fields.
        /// </summary>
        public UrlLoader<OkResponse> LeaveEvent()
        {
            var request = GetSignedRequest("api/events/leave");

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends the event id as "id", the same field name JoinEvent uses.
        /// </summary>
        public UrlLoader<GetEventParticipantsResponse> GetEventParticipants(int eventId)
        {
            var request = GetSignedRequest("api/events/participants");
            request.AddField("id", eventId.ToString());

            var loader = new UrlLoader<GetEventParticipantsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches the multiplayer map's location list with no extra fields.
        /// </summary>
        public UrlLoader<GetMapInfoResponse> GetMetaMapLocations()
        {
            var request = GetSignedRequest("api/location/multiplayer/get");

            var loader = new UrlLoader<GetMapInfoResponse>(null);
            loader.Load(request);

            return loader;
        }


        

        /// <summary>
        /// Signed POST to the auth time endpoint; the reply is parsed as GetTimeResponse.
        /// </summary>
        public UrlLoader<GetTimeResponse> GetTime()
        {
	        var request = GetSignedRequest("auth/time");

	        var loader = new UrlLoader<GetTimeResponse>(null);
	        loader.Load(request);

	        return loader;
        }

        /// <summary>
        /// Sends the Facebook id and access token alongside the session fields to link the
        /// accounts.
        /// </summary>
        public UrlLoader<LinkFacebookAccountResponse> LinkFacebookAccount(string facebookId, string facebookToken)
        {
            var request = GetSignedRequest("auth/link/fb");
            request.AddField("fb_id", facebookId);
            request.AddField("fb_token", facebookToken);

            var loader = new UrlLoader<LinkFacebookAccountResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Moves a placed object by numeric id; rotation is sent as its Index, not by name.
        /// </summary>
        public UrlLoader<OkResponse> RelocateObject(int id, Vector2Int newPosition, StaticObjectRotation rotation)
        {
            var request = GetSignedRequest("api/object/move");
            request.AddField("coords[x]", newPosition.x.ToString());
            request.AddField("coords[y]", newPosition.y.ToString());
            request.AddField("id", id.ToString());
            // Rotation travels as rotation.Index, so the numbering of StaticObjectRotation must
            // match what the server expects.
            request.AddField("rotation", rotation.Index.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends the object's numeric id to the "remove" endpoint.
        /// </summary>
        public UrlLoader<OkResponse> StoreObject(int id)
        {
            var request = GetSignedRequest("api/object/remove");
            request.AddField("id", id.ToString());
            
            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Places an item from inventory: oid is a string item id here, whereas RelocateObject and
        /// StoreObject use numeric placed-object ids.
        /// </summary>
        public UrlLoader<OkResponse> SetObject(string oid, string pattern, Vector2Int position, StaticObjectRotation rotation)
        {
            var request = GetSignedRequest("api/object/set");
            request.AddField("coords[x]", position.x.ToString());
            request.AddField("coords[y]", position.y.ToString());
            request.AddField("patternId", pattern);
            request.AddField("id", oid);
            request.AddField("rotation", rotation.Index.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Gender-only overload posting to "api/character/sex"; unlike the CharacterInitialData
        /// overload it sends no preset and returns OkResponse.
        /// </summary>
        public UrlLoader<OkResponse> SetCharacterInitialData(CharacterGender characterGender)
        {
            var request = GetSignedRequest("api/character/sex");
            // Female is sent as 0 and every other value as 1, so this overload and the one taking
            // CharacterInitialData agree only for Male and Female.
            request.AddField("sex", (characterGender == CharacterGender.Female ? 0 : 1).ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

		/// <summary>
		/// The type name is sent as "sid", the field name the wishlist also uses for item ids.
		/// </summary>
		public UrlLoader<OkResponse> UpgradeCloth(string typeName)
        {
            var request = GetSignedRequest("api/character/upgrade_subject");
            request.AddField("sid", typeName);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends the image as binary form data under "file" alongside the text session fields.
        /// </summary>
        public UrlLoader<OkResponse> UploadAvatar(byte[] image)
        {
            var request = GetSignedRequest("api/character/set_avatar");
            // The byte array is passed as-is; no size or format check happens here.
            request.AddBinaryData("file", image);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches looks for several characters; cids are indexed like in GetCharacterStates.
        /// </summary>
        public UrlLoader<GetLookResponse> GetLook(List<int> ids)
        {
            var request = GetSignedRequest("api/character/get_look");

            // A null list sends no cids at all, and an empty list does the same; neither throws
            // here, unlike GetCharacterStates.
            if (ids != null)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    request.AddField(string.Format("cids[{0}]", i), ids[i].ToString());
                }
            }

            var loader = new UrlLoader<GetLookResponse>(null);
            loader.Load(request);

            return loader;
        }


        /// <summary>
        /// Plain GET of an absolute URL with no session fields, parsed as a Texture2D rather than a
        /// JSON response.
        /// </summary>
        public UrlLoader<Texture2D> DownloadImage(string fullUrl)
        {
            var request = new UrlRequest(
                fullUrl, UrlRequestMethod.GET
            );

            var loader = new UrlLoader<Texture2D>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Opens an owned bundle by id through the signed bundle endpoint.
        /// </summary>
        public UrlLoader<OkResponse> OpenBundle(string bundleId)
        {
            var request = GetSignedRequest("api/bundles/open");
            request.AddField("bundleId", bundleId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches the store contents with only the session fields.
        /// </summary>
        public UrlLoader<GetStoreResponse> GetStore()
        {
            var request = GetSignedRequest("api/store/get");

            var loader = new UrlLoader<GetStoreResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Previews which bundle contains an item; a null pattern is replaced before sending.
        /// </summary>
        public UrlLoader<GetBundleForItemResponse> GetBundleForDesiredItem(string id, string type, string pattern)
        {
            var request = GetSignedRequest("api/bundles/get_preview");
            request.AddField("id", id);
            request.AddField("type", type);
            // ?? sends "default" when pattern is null; an empty string is sent as is.
            request.AddField("pattern", pattern ?? "default");

            var loader = new UrlLoader<GetBundleForItemResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Buys and opens a bundle in one call; the color argument is sent under "patternId".
        /// </summary>
        public UrlLoader<OkResponse> BuyBundleAndOpen(string bundleId, string id, string type, string color)
        {
            var request = GetSignedRequest("api/store/buy_and_open");
            request.AddField("bundleId", bundleId);
            request.AddField("id", id);
            request.AddField("type", type);
            request.AddField("patternId", color);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Posts the product id to the store's soft-money endpoint.
        /// </summary>
        public UrlLoader<OkResponse> BuySoft(string pid)
        {
            var request = GetSignedRequest("api/store/buy_soft_money");
            request.AddField("pid", pid);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// productType is sent as its decimal text in "type".
        /// </summary>
        public UrlLoader<OkResponse> BuyBundle(string pid, int productType)
        {
            var request = GetSignedRequest("api/store/buy_bundle");
            request.AddField("pid", pid);
            request.AddField("type", productType.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Passes store name, transaction id and receipt payload to the payments endpoint
        /// unchanged.
        /// </summary>
        public UrlLoader<OkResponse> SubmitReceipt(string store, string transactionId, string payload)
        {
            var request = GetSignedRequest("api/payments/submit");
            request.AddField("store", store);
            request.AddField("transaction_id", transactionId);
            request.AddField("payload", payload);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Shares its endpoint with GetSoftCurrencyPrice; the extra buy=1 field is what turns the
        /// quote into a purchase.
        /// </summary>
        public UrlLoader<OkResponse> BuySoftCurrency(int amount)
        {
            var request = GetSignedRequest("api/character/buy_soft_money");
            request.AddField("amount", amount.ToString());
            // Without this field the same request is the price query.
            request.AddField("buy", "1");

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same endpoint and amount as BuySoftCurrency but without "buy", and the reply is parsed
        /// as a price.
        /// </summary>
        public UrlLoader<SoftCurrencyPriceResponse> GetSoftCurrencyPrice(int amount)
        {
            var request = GetSignedRequest("api/character/buy_soft_money");
            request.AddField("amount", amount.ToString());

            var loader = new UrlLoader<SoftCurrencyPriceResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Signed POST with no extra fields; the reply is parsed as the quest list.
        /// </summary>
        public UrlLoader<GetQuestsResponse> GetQuests()
        {
            var request = GetSignedRequest("api/quests/get");

            var loader = new UrlLoader<GetQuestsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Path starts with a slash, so the URL is base URL plus "/api/init/interactions";
        /// GetInteractionsDefinitions uses the same path without the slash and parses a different
        /// response type.
        /// </summary>
        public UrlLoader<InitInteractionsServiceResponse> GetInteractionsData()
        {
            var request = GetSignedRequest("/api/init/interactions");
            var loader = new UrlLoader<InitInteractionsServiceResponse>(null);
            loader.Load(request);
            return loader;
        }

        /// <summary>
        /// Asks the quest status endpoint about one quest; the reply is only read as OkResponse.
        /// </summary>
        public UrlLoader<OkResponse> TriggerQuestForUpdate(int questId)
        {
            var request = GetSignedRequest("api/quests/get_quest_status");
            request.AddField("id", questId.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Narrows the status request to one stage, identified by quest id plus stage id string.
        /// </summary>
        public UrlLoader<OkResponse> TriggerStageForUpdate(int questId, string stageId)
        {
            var request = GetSignedRequest("api/quests/get_stage_status");
            request.AddField("id", questId.ToString());
            request.AddField("stageId", stageId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Each action is sent as its explicit integer, not its name, so changing a number changes
        /// what the server receives; order in the enum does not matter.
        /// </summary>
        public enum ClientActions
        {
            InterfaceOpened = 22,
            DepartmentOpened = 55,
            EventCreateAnyTypeAttempt = 111,
            EventCreateExectTypeAttempt = 112,
            InteractNpc = 51
        }

        /// <summary>
        /// Posts a client action to the quest "click" endpoint with a free-form value string.
        /// </summary>
        public UrlLoader<OkResponse> ActionPerformed(ClientActions actionType, string param)
        {
            var request = GetSignedRequest("api/quests/click");
            // The cast sends the enum's numeric value, e.g. InteractNpc goes as "51".
            request.AddField("actionType", ((int)actionType).ToString());
            request.AddField("value", param);
            
            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Requests info for quests by their lock ids, in enumeration order.
        /// </summary>
        public UrlLoader<GetQuestsInfoResponse> GetQuestsInfo(IEnumerable<string> questLocks)
        {
            var request = GetSignedRequest("api/quests/info");
            // A manual counter gives the qids[i] indices because IEnumerable has no indexer; e.g.
            // ("a", "b") gives qids[0]=a and qids[1]=b.
            var i = 0;
            foreach (var questLock in questLocks)
            {
                request.AddField(string.Format("qids[{0}]", i), questLock);
                i++;
            }

            var loader = new UrlLoader<GetQuestsInfoResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// The stage descriptor is sent as "stageId", matching TriggerStageForUpdate's field.
        /// </summary>
        public UrlLoader<OkResponse> SkipQuestStage(int questId, string descriptor)
        {
            var request = GetSignedRequest("api/quests/skip_stage");
            request.AddField("id", questId.ToString());
            request.AddField("stageId", descriptor);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Posts the quest id to the "done" endpoint.
        /// </summary>
        public UrlLoader<OkResponse> QuestDone(int questId)
        {
            var request = GetSignedRequest("api/quests/done");
            request.AddField("id", questId.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches NPC definitions with no extra fields.
        /// </summary>
        public UrlLoader<GetNpcDefinitionsResponse> GetNpcDefinitions()
        {
            var request = GetSignedRequest("api/npc/get_definition");
            var loader = new UrlLoader<GetNpcDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }
        
        /// <summary>
        /// Uses the fully qualified Services.Dialogs response type, parsed from the quest dialogs
        /// definition endpoint.
        /// </summary>
        public UrlLoader<Services.Dialogs.GetDialogsResponse> GetDialogs()
        {
            var request = GetSignedRequest("api/quests/get_dialogs_definition");
            var loader = new UrlLoader<Services.Dialogs.GetDialogsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches cooldowns for free gifts; SendFreeGift and SendPaidGift differ only in endpoint.
        /// </summary>
        public UrlLoader<GetFreeGiftCooldownsResponse> GetFreeGiftCooldowns()
        {
            var request = GetSignedRequest("api/gifts/get_cooldowns");

            var loader = new UrlLoader<GetFreeGiftCooldownsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends target character and gift id to the free-gift endpoint.
        /// </summary>
        public UrlLoader<OkResponse> SendFreeGift(int targetId, string giftId)
        {
            var request = GetSignedRequest("api/gifts/send_free_gift");
            request.AddField("target_id", targetId.ToString());
            request.AddField("gift_id", giftId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same fields as SendFreeGift, sent to the paid-gift endpoint.
        /// </summary>
        public UrlLoader<OkResponse> SendPaidGift(int targetId, string giftId)
        {
            var request = GetSignedRequest("api/gifts/send_paid_gift");
            request.AddField("target_id", targetId.ToString());
            request.AddField("gift_id", giftId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Single-character interaction: only the interaction id is sent.
        /// </summary>
        public UrlLoader<OkResponse> MakeSingleUnaccepable(string interactionId)
        {
            var request = GetSignedRequest("api/interactions/single");
            request.AddField("id", interactionId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Pair variant: adds the other character as "cid".
        /// </summary>
        public UrlLoader<OkResponse> MakePairUnaccepable(string interactionId, int targetId)
        {
            var request = GetSignedRequest("api/interactions/pair");
            request.AddField("id", interactionId);
            request.AddField("cid", targetId.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Posts to "api/interactions/done" with the given id.
        /// </summary>
        public UrlLoader<OkResponse> StartInteracting(int aid)
        {
            var request = GetSignedRequest("api/interactions/done");
            request.AddField("id", aid.ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same path as GetInteractionsData but without the leading slash and parsed as interaction
        /// definitions.
        /// </summary>
        public UrlLoader<GetInteractionsDefinitionsResponse> GetInteractionsDefinitions()
        {
            var request = GetSignedRequest("api/init/interactions");

            var loader = new UrlLoader<GetInteractionsDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Reads the character's interactions into the same response type GetInteractionsData uses.
        /// </summary>
        public UrlLoader<InitInteractionsServiceResponse> GetInteractionData()
        {
            var request = GetSignedRequest("api/character/get_interactions");

            var loader = new UrlLoader<InitInteractionsServiceResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Sends the pair request; its reply type carries the request data that ReplyInteraction's
        /// request_id refers to on the other side.
        /// </summary>
        public UrlLoader<PairRequestResponse> PairInteractionRequest(string interactionId, int targetId)
        {
            var request = GetSignedRequest("api/interactions/pair_request");
            request.AddField("cid", targetId.ToString());
            request.AddField("id", interactionId);

            var loader = new UrlLoader<PairRequestResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Cancels the current interaction request; no id is sent, so the session decides which
        /// request is meant.
        /// </summary>
        public UrlLoader<OkResponse> CancelInteractionRequest()
        {
            var request = GetSignedRequest("api/interactions/cancel");

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Answers a pair request by id; the bool becomes "1" for accept or "0" for reject.
        /// </summary>
        public UrlLoader<OkResponse> ReplyInteraction(int requestId, bool reply)
        {
            var request = GetSignedRequest("api/interactions/reply");
            request.AddField("request_id", requestId.ToString());
            // Convert.ToInt32 maps true to 1 and false to 0.
            request.AddField("reply", Convert.ToInt32(reply).ToString());

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches item limits with only the session fields.
        /// </summary>
        public UrlLoader<GetObjectsLimitsResponse> GetObjectLimits()
        {
            var request = GetSignedRequest("api/items/limits");

            var loader = new UrlLoader<GetObjectsLimitsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Collections share the item definitions endpoint, selected by type "collection".
        /// </summary>
        public UrlLoader<GetCollectionDefinitionsResponse> GetCollectionDefinitions()
        {
            var request = GetSignedRequest("api/items/get_definitions");
            request.AddField("type", "collection");

            var loader = new UrlLoader<GetCollectionDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Claims the reward for one collection by id.
        /// </summary>
        public UrlLoader<OkResponse> GetCollectionReward(string collectionId)
        {
            var request = GetSignedRequest("api/character/collection_reward");
            request.AddField("collectionId", collectionId);

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Buys several items in one call; each item becomes three indexed fields under items[i].
        /// </summary>
        public UrlLoader<OkResponse> BuyItemsForResources(IEnumerable<IObtainableItem> items)
        {
            var request = GetSignedRequest("api/character/buy_item");

            // Indices come from a counter: the first item gives items[0][id], items[0][type] and
            // items[0][patternId], the next uses 1.
            var i = 0;
            foreach (var item in items)
            {
                request.AddField(string.Format("items[{0}][id]", i), item.ItemId);
                request.AddField(string.Format("items[{0}][type]", i), item.ItemType.GetStringValue());
                request.AddField(string.Format("items[{0}][patternId]", i), item.ColorPattern.Id);
                i++;
            }

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Fetches dance battle action definitions through the usual null-construct-then-Load
        /// pattern.
        /// </summary>
        public UrlLoader<GetDanceBattleActionDefinitionsResponse> GetDanceBattleActionDefinitions()
        {
            var request = GetSignedRequest("api/dance/get_definitions");

            var loader = new UrlLoader<GetDanceBattleActionDefinitionsResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Unlike most methods here, passes the request to the UrlLoader constructor and does not
        /// call Load; when it is sent depends on UrlLoader and the caller.
        /// </summary>
        public UrlLoader<OkResponse> FirstDanceRoundRequest()
        {
            var request = GetSignedRequest("api/dance/dance_request");
            
            // No Load call follows, so the returned loader's state is whatever the constructor
            // alone leaves.
            var loader = new UrlLoader<OkResponse>(request);

            return loader;
        }

        /// <summary>
        /// Same constructor-with-request pattern as FirstDanceRoundRequest; the round result goes
        /// as an opaque serialized string.
        /// </summary>
        public UrlLoader<OkResponse> SetRoundResult(string serializedInput)
        {
            var request = GetSignedRequest("api/dance/round_finish"); 
            request.AddField("result", serializedInput); 
            var loader = new UrlLoader<OkResponse>(request); 

            return loader;
        }

        /// <summary>
        /// Also builds the loader from the request without calling Load, and returns it directly.
        /// </summary>
        public UrlLoader<DanceBattleResetResponse> ResetDanceBattle()
        {
            var request = GetSignedRequest("api/dance/reset"); 
            return new UrlLoader<DanceBattleResetResponse>(request);
        }

        /// <summary>
        /// Core builder: always a POST to base URL plus endpoint, adding each parameter as a form
        /// field.
        /// </summary>
        public UrlRequest GetRequest(string endpoint, Dictionary<string, string> parameters)
        {
            // The endpoint is appended with no separator, so the base URL must end in a slash or
            // the endpoint must start with one.
            var request = new UrlRequest(_applicationConfig.Servers.NetworkBaseUrl + endpoint, UrlRequestMethod.POST);
            // A null dictionary gives a bare request with no fields, as used by nothing in this
            // file but allowed.
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    request.AddField(parameter.Key, parameter.Value);
                }
            }
            return request;
        }

        /// <summary>
        /// Adds the three session fields that most calls here rely on; callers then add their own
        /// fields on top.
        /// </summary>
        public UrlRequest GetSignedRequest(string endpoint)
        {
            // Values are read at call time, so a request built before the session id is set
            // carries whatever SessionId held then.
            var parameters = new Dictionary<string, string>
            {
                {"publicId", _authData.UserId},
                {"sessionId", _authData.SessionId},
                {"ver", _applicationConfig.Version.StorePublicVersion},
            };

            return GetRequest(endpoint, parameters);
        }
        
        /// <summary>
        /// Same as GetSignedRequest but without "ver", for endpoints that should not receive the
        /// client version.
        /// </summary>
        public UrlRequest GetSignedRequestNoVer(string endpoint)
        {
            var parameters = new Dictionary<string, string>
            {
                {"publicId", _authData.UserId},
                {"sessionId", _authData.SessionId},
            };

            return GetRequest(endpoint, parameters);
        }

        /// <summary>
        /// Fetches the tutorial config with only the session fields.
        /// </summary>
        public UrlLoader<GetTutorialConfigResponse> GetTutorialConfig()
        {
            var request = GetSignedRequest("api/tutor/get");

            var loader = new UrlLoader<GetTutorialConfigResponse>(null);
            loader.Load(request);

            return loader;
        }
        
        /// <summary>
        /// Group and global leaderboards share one endpoint; the "top" field picks which board is
        /// returned.
        /// </summary>
        public UrlLoader<GetLeaderBoardResponse> GetGroupLeaderBoard()
        {
            var request = GetSignedRequest("api/top/get");
            request.AddField("top", "group");

            var loader = new UrlLoader<GetLeaderBoardResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Same as GetGroupLeaderBoard with top=global.
        /// </summary>
        public UrlLoader<GetLeaderBoardResponse> GetGlobalLeaderBoard()
        {
            var request = GetSignedRequest("api/top/get");
            request.AddField("top", "global");

            var loader = new UrlLoader<GetLeaderBoardResponse>(null);
            loader.Load(request);

            return loader;
        }

        /// <summary>
        /// Claims the leaderboard reward; no board is named, so the session alone identifies the
        /// claim.
        /// </summary>
        public UrlLoader<OkResponse> CollectLeaderBoardReward()
        {
            var request = GetSignedRequest("api/top/get_reward");

            var loader = new UrlLoader<OkResponse>(null);
            loader.Load(request);

            return loader;
        }
    }
}
