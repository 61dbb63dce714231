/*
 * Declares the client's server API. Each call returns a UrlLoader typed with the response it
 * decodes, so callers get a loader back rather than the decoded response. The calls cover session
 * setup, static definitions, character state and look, inventory and placed objects, chat, events,
 * quests, interactions, gifts, shop purchases, collections, dance battles and leaderboards. Most
 * writes are typed with OkResponse. GetRequest and GetSignedRequest return a bare UrlRequest
 * instead.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.DataGetters;
using Map.Objects.Characters;
using Map.Objects.Static;
using Network;
using Network.Responses;
using Npc;
using Services.Dialogs;
using Services.Location;
using Services.Network.Responses;
using Services.StuffObtainigService;
using Skinning.BodyParts;
using Skinning.Clothes;
using UnityEngine;
using Ui.Chat;
using UnityEngine.Serialization;
using Utils.Network;
using Vector2 = UnityEngine.Vector2;

namespace Services.Network
{
	public interface INetworkService
	{
		UrlLoader<GetAssetsRevisionResponse> GetAssetsRevision();
		UrlLoader<CreateKeyPairResponse> CreateKeyPair();
		/// <summary>
		/// The parameterless overload takes no session inputs. This one receives endpoint, userId,
		/// token, version and signDataFormatter explicitly.
		/// </summary>
		UrlLoader<StartNewSessionResponse> StartNewSession();
		UrlLoader<StartNewSessionResponse> StartNewSession(string endpoint, string userId, string token, string version, string signDataFormatter);

		UrlLoader<CheckVersionResponse> CheckVersion(string version);
		
		/// <summary>
		/// params accepts any number of type names, including none. The result has the same
		/// response type as GetObjectsDefinitions.
		/// </summary>
		UrlLoader<GetStaticObjectsDefinitionsResponse> GetObjectDefinition(
			params string[] typeNames);
		UrlLoader<GetStaticObjectsDefinitionsResponse> GetObjectsDefinitions();
		UrlLoader<GetClothesDefinitionsResponse> GetClothesDefinitions();
		UrlLoader<GetBodyPartDefinitionsResponse> GetBodyPartDefinitions();
		UrlLoader<GiftDefinitionsResponse> GetGiftDefinitions();
		UrlLoader<GetPresetsDefinitionsResponse> GetPresetsDefinitions();
		UrlLoader<OkResponse> SetCharacterName(string characterName);

		UrlLoader<VisitLocationResponse> VisitLocation(LocationSpecifier locationSpecifier);
		UrlLoader<VisitLocationResponse> ShowLocation(LocationSpecifier locationSpecifier);

		UrlLoader<GetWishedItemsResponse> GetWishedItems(int characterId);
		/// <summary>
		/// Every wished-items call, whether it reads or changes the list, is typed with
		/// GetWishedItemsResponse.
		/// </summary>
		UrlLoader<GetWishedItemsResponse> AddWishedItem(string itemId, string slotId);
		UrlLoader<GetWishedItemsResponse> CollectWishedItem(string slotId);
		UrlLoader<GetWishedItemsResponse> DonateWishedItem(int characterId, string slotId);
		UrlLoader<GetWishedItemsResponse> FlushWishedItems(int characterId);

		UrlLoader<GetDepartmentsResponse> GetDepartments();
		UrlLoader<OkResponse> BoostTask(string department, int slot);
		UrlLoader<OkResponse> StartTask(string dep, int slot);
		/// <summary>
		/// Arguments come as slot then dep, the reverse of BoostTask and StartTask, so positional
		/// callers must swap them.
		/// </summary>
		UrlLoader<OkResponse> CollectReward(int slot, string dep);

		/// <summary>
		/// params accepts zero or more character ids. With none passed, the array is empty, not
		/// null.
		/// </summary>
		UrlLoader<GetCharacterStateResponse> GetCharacterStates(params int[] characterIds);
		UrlLoader<GetMyCharacterStateResponse> GetMyCharacterState();
		/// <summary>
		/// Overloaded with the CharacterGender version further down. This one yields
		/// GetMyCharacterStateResponse, that one only OkResponse.
		/// </summary>
		UrlLoader<GetMyCharacterStateResponse> SetCharacterInitialData(CharacterInitialData characterInitialData);

		/// <summary>
		/// Takes clothes plus a preset id. SaveCharacterBody takes body parts and no preset.
		/// </summary>
		UrlLoader<OkResponse> SaveCharacterClothes(IEnumerable<global::Skinning.Clothes.ClothModel> clothes, int presetId);
		UrlLoader<OkResponse> SaveCharacterBody(IEnumerable<global::Skinning.BodyParts.BodyPartModel> clothes);

		UrlLoader<GetCharacterInventoryResponse> GetCharacterInventory();
		UrlLoader<GetOwnedStaticObjectsResponse> GetOwnedStaticObjects();

		/// <summary>
		/// cid defaults to -1, so a call with no argument passes -1.
		/// </summary>
		UrlLoader<GetCharacterProfileResponse> GetCharacterProfile(int cid = -1);
		UrlLoader<OkResponse> SaveCharacterPosition(int x, int y);

		/// <summary>
		/// rcid defaults to -1 when omitted. ChatType selects Global, Conversations, Private or
		/// Local.
		/// </summary>
		UrlLoader<OkResponse> SendChatMessage(ChatType chatType, string message, int rcid = -1);
		UrlLoader<GetChatMessagesResponse> GetGlobalChatMessages();
		UrlLoader<GetChatMessagesResponse> GetLocalChatMessages();
		UrlLoader<GetChatMessagesResponse> GetPrivateChatMessages(int rcid);
		UrlLoader<GetChatMessagesResponse> GetConversations();
		/// <summary>
		/// Message ids follow rcid through params. When none are given, the array is empty rather
		/// than null.
		/// </summary>
		UrlLoader<OkResponse> DeleteMessages(int rcid, params int[] messageIds);
		UrlLoader<OkResponse> DeleteConversation(int rcid);

		UrlLoader<GetLobbiesResponse> GetLobbies(string locType);
		UrlLoader<GetEventsPricingConfigResponse> GetEventsPricingConfig();
		UrlLoader<OkResponse> CreateEvent(EventCreateData eventCreateData);
		UrlLoader<GetEventsResponse> GetEvents();
		UrlLoader<OkResponse> JoinEvent(int id);
		UrlLoader<OkResponse> LeaveEvent();
		UrlLoader<GetEventParticipantsResponse> GetEventParticipants(int eventId);
		
		UrlLoader<GetMapInfoResponse> GetMetaMapLocations();

		UrlLoader<GetTimeResponse> GetTime();

		UrlLoader<LinkFacebookAccountResponse> LinkFacebookAccount(string facebookId, string facebookToken);

		/// <summary>
		/// RelocateObject and StoreObject address a placed object by int id. SetObject names it by
		/// oid and pattern and places it at a grid position with a rotation.
		/// </summary>
		UrlLoader<OkResponse> RelocateObject(int id, Vector2Int newPosition, StaticObjectRotation rotation);
		UrlLoader<OkResponse> StoreObject(int id);
		UrlLoader<OkResponse> SetObject(string oid, string pattern, Vector2Int position, StaticObjectRotation rotation);
		
		UrlLoader<OkResponse> SetCharacterInitialData(CharacterGender characterGender);
		
		UrlLoader<OkResponse> UpgradeCloth(string typeName);
		
		UrlLoader<OkResponse> UploadAvatar(byte[] image);
		
		UrlLoader<GetLookResponse> GetLook(List<int> ids);
		
		/// <summary>
		/// Takes a full URL rather than call-specific arguments and yields a Texture2D instead of a
		/// response object.
		/// </summary>
		UrlLoader<Texture2D> DownloadImage(string fullUrl);

		UrlLoader<OkResponse> OpenBundle(string bundleId);

		UrlLoader<GetStoreResponse> GetStore();
		
		UrlLoader<GetBundleForItemResponse> GetBundleForDesiredItem(string id, string type, string pattern);

		UrlLoader<OkResponse> BuyBundleAndOpen(string bundleId, string id, string type, string color);

		UrlLoader<OkResponse> BuySoft(string pid);
		
		UrlLoader<OkResponse> BuyBundle(string pid, int productType);

		UrlLoader<OkResponse> SubmitReceipt(string store, string transactionId, string payload);

		UrlLoader<OkResponse> BuySoftCurrency(int amount);
		
		UrlLoader<SoftCurrencyPriceResponse> GetSoftCurrencyPrice(int amount);

		UrlLoader<GetQuestsResponse> GetQuests();

		UrlLoader<InitInteractionsServiceResponse> GetInteractionsData();

		UrlLoader<OkResponse> TriggerQuestForUpdate(int questId);
		
		UrlLoader<OkResponse> TriggerStageForUpdate(int questId, string stageId);
		
		/// <summary>
		/// The action enum is nested in the NetworkService class, so this interface depends on that
		/// concrete type.
		/// </summary>
		UrlLoader<OkResponse> ActionPerformed(NetworkService.ClientActions actionType, string param);
		
		UrlLoader<GetQuestsInfoResponse> GetQuestsInfo(IEnumerable<string> questLocks);

		UrlLoader<OkResponse> SkipQuestStage(int questId, string descriptor);
		UrlLoader<OkResponse> QuestDone(int questId);

		UrlLoader<GetNpcDefinitionsResponse> GetNpcDefinitions();

		UrlLoader<GetDialogsResponse> GetDialogs();
		
		UrlLoader<GetFreeGiftCooldownsResponse> GetFreeGiftCooldowns();
		UrlLoader<OkResponse> SendFreeGift(int targetId, string giftId);
		UrlLoader<OkResponse> SendPaidGift(int targetId, string giftId);

		UrlLoader<OkResponse> MakeSingleUnaccepable(string interactionId);

		UrlLoader<OkResponse> MakePairUnaccepable(string interactionId, int targetId);

		UrlLoader<OkResponse> StartInteracting(int aid);

		UrlLoader<GetObjectsLimitsResponse> GetObjectLimits();
		
		UrlLoader<GetInteractionsDefinitionsResponse> GetInteractionsDefinitions();
		
		UrlLoader<InitInteractionsServiceResponse> GetInteractionData();

		UrlLoader<PairRequestResponse> PairInteractionRequest(string interactionId, int targetId);
		UrlLoader<OkResponse> CancelInteractionRequest();
		UrlLoader<OkResponse> ReplyInteraction(int requestId, bool reply);
		
		/// <summary>
		/// Unlike the other calls, these return an untyped UrlRequest. GetRequest builds it from an
		/// endpoint and string parameters, GetSignedRequest from an endpoint alone.
		/// </summary>
		UrlRequest GetRequest(string endpoint, Dictionary<string, string> parameters);

		UrlRequest GetSignedRequest(string endpoint);

		UrlLoader<OkResponse> ReadMessages(int sender);

		UrlLoader<GetCollectionDefinitionsResponse> GetCollectionDefinitions();
		UrlLoader<OkResponse> GetCollectionReward(string collectionId);

		UrlLoader<OkResponse> BuyItemsForResources(IEnumerable<IObtainableItem> items);

		UrlLoader<GetDanceBattleActionDefinitionsResponse> GetDanceBattleActionDefinitions();
		UrlLoader<OkResponse> FirstDanceRoundRequest();
		UrlLoader<OkResponse> SetRoundResult(string serializedInput);
		UrlLoader<DanceBattleResetResponse> ResetDanceBattle();
		
		/// <summary>
		/// The response type is nested inside TutorialDataGetter, so it is written fully qualified.
		/// </summary>
		UrlLoader<DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter.GetTutorialConfigResponse> GetTutorialConfig();
		
		UrlLoader<GetLeaderBoardResponse> GetGroupLeaderBoard();
		UrlLoader<GetLeaderBoardResponse> GetGlobalLeaderBoard();
		UrlLoader<OkResponse> CollectLeaderBoardReward();
	}
}
