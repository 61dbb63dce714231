/*
 * Implements INetworkService for use without a server: nearly every call returns a fresh UrlLoader
 * built with null and never loaded. SetObject is the exception with real effect. It picks a free
 * object id from the injected map model and hands a synthesized placement response straight to the
 * multiplayer service, as if a server had confirmed it. StoreObject does load a GET request.
 * GetRequest and GetSignedRequest build POST requests against the configured base URL. The
 * injected fields are read only by these few methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DataRefreshers.Networking.DataGetters;
using DG.Tweening;
using Map;
using Map.Objects.Characters;
using Map.Objects.Static;
using Network.Responses;
using Npc;
using Services.Dialogs;
using Services.Location;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;
using Services.StuffObtainigService;
using Skinning.BodyParts;
using Skinning.Clothes;
using Ui.Chat;
using UnityEngine;
using Utils.Network;
using Zenject;

namespace Services.Network
{
	public class EditorNetworkService : INetworkService
	{
		/// <summary>
		/// Read only by SetObject, to collect the ids already in use.
		/// </summary>
		[Inject]
		private MapModel _mapModel;
		/// <summary>
		/// Receives the synthesized placement from SetObject in place of a server reply.
		/// </summary>
		[Inject]
		private MultiplayerService _multiplayerService;
		/// <summary>
		/// Supplies Servers.NetworkBaseUrl, the prefix for every URL built in this class.
		/// </summary>
		[Inject]
		private ApplicationConfig _applicationConfig;

		/// <summary>
		/// Returns an unloaded loader; the new position and rotation are not applied anywhere here.
		/// </summary>
		public UrlLoader<OkResponse> RelocateObject(int id, Vector2Int newPosition, StaticObjectRotation rotation)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// Builds a GET request to the base URL plus "auth/get_token/" and loads it. Unlike the
		/// other stubs, this one does contact the configured server, and the loader returned is the
		/// one that was loaded.
		/// </summary>
		public UrlLoader<OkResponse> StoreObject(int id)
		{
			UrlRequest request = new UrlRequest(_applicationConfig.Servers.NetworkBaseUrl + "auth/get_token/", UrlRequestMethod.GET);
			UrlLoader<OkResponse> loader = new UrlLoader<OkResponse>(null);
			loader.Load(request);

			return loader;
		}

		/// <summary>
		/// Simulates placing an object: the id is chosen locally and the placement is announced
		/// straight to the multiplayer service, with no server round trip.
		/// </summary>
		public UrlLoader<OkResponse> SetObject(string oid, string pattern, Vector2Int position, StaticObjectRotation rotation)
		{
			var models = _mapModel.GetAllObjects();
			var id = 0;
			// Scans candidate ids 1 to 998 for the first one no object uses. Enumerable.First
			// throws when nothing matches, and that exception is what signals a free id and breaks
			// the loop. Example: with objects 1, 2 and 4, i = 1 and 2 are found and i = 3 throws,
			// so id = 3. With no objects, id = 1. If 1 to 998 are all taken, the loop runs out and
			// id stays 998.
			for (int i = 1; i < 999; i++)
			{
				id = i;
				try
				{
					models.First(x => x.Id == i);
				}
				catch (Exception)
				{
					break;
				}
			}

			// Rejects the result when it equals StaticObjectModel.RESERVED_ID, throwing before
			// anything reaches the multiplayer service.
			if(id == StaticObjectModel.RESERVED_ID)
			{
				throw new Exception("too many objects on the map");
			}
			
			// The response mirrors the arguments: position splits into x and y, rotation is sent
			// by its Index, pattern becomes pattern_id, and oid becomes item_id.
			_multiplayerService.OnObjectSetted(new ObjectSetResponse()
			{
				objectData = new ObjectSetResponse.ObjectData()
				{
					id = id,
					x = position.x,
					y = position.y,
					pattern_id = pattern,
					rotation = rotation.Index,
					item_id = oid
				}
			});
			
			// This is a new, unloaded loader, unrelated to the placement already announced above.
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// From here on, most methods are stubs of one shape: each creates a new UrlLoader of the
		/// interface's response type with a null argument and returns it without loading it,
		/// ignoring its parameters.
		/// </summary>
		public UrlLoader<GetAssetsRevisionResponse> GetAssetsRevision()
		{
			return new UrlLoader<GetAssetsRevisionResponse>(null);
		}

		public UrlLoader<CreateKeyPairResponse> CreateKeyPair()
		{
			return new UrlLoader<CreateKeyPairResponse>(null);
		}

		public UrlLoader<StartNewSessionResponse> StartNewSession()
		{
			return new UrlLoader<StartNewSessionResponse>(null);
		}

		public UrlLoader<CheckVersionResponse> CheckVersion(string version)
		{
			return new UrlLoader<CheckVersionResponse>(null);
		}

		/// <summary>
		/// typeNames is a params array, so callers may pass none; the stub returns the same kind of
		/// unloaded loader either way.
		/// </summary>
		public UrlLoader<GetStaticObjectsDefinitionsResponse> GetObjectDefinition( params string[] typeNames)
		{
			return new UrlLoader<GetStaticObjectsDefinitionsResponse>(null);
		}

		public UrlLoader<GetStaticObjectsDefinitionsResponse> GetObjectsDefinitions()
		{
			return new UrlLoader<GetStaticObjectsDefinitionsResponse>(null);
		}

		public UrlLoader<GetClothesDefinitionsResponse> GetClothesDefinitions()
		{
			return new UrlLoader<GetClothesDefinitionsResponse>(null);
		}

		public UrlLoader<GetBodyPartDefinitionsResponse> GetBodyPartDefinitions()
		{
			return new UrlLoader<GetBodyPartDefinitionsResponse>(null);
		}

		public UrlLoader<GiftDefinitionsResponse> GetGiftDefinitions()
		{
			return new UrlLoader<GiftDefinitionsResponse>(null);
		}

		public UrlLoader<GetPresetsDefinitionsResponse> GetPresetsDefinitions()
		{
			return new UrlLoader<GetPresetsDefinitionsResponse>(null);
		}

		public UrlLoader<OkResponse> SetCharacterName(string characterName)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// VisitLocation and ShowLocation share VisitLocationResponse; neither changes the map
		/// model here.
		/// </summary>
		public UrlLoader<VisitLocationResponse> VisitLocation(LocationSpecifier locationSpecifier)
		{
			return new UrlLoader<VisitLocationResponse>(null);
		}

		public UrlLoader<VisitLocationResponse> ShowLocation(LocationSpecifier locationSpecifier)
		{
			return new UrlLoader<VisitLocationResponse>(null);
		}

		/// <summary>
		/// All five wish-list calls share GetWishedItemsResponse as their loader type; none of them
		/// is loaded here.
		/// </summary>
		public UrlLoader<GetWishedItemsResponse> GetWishedItems(int characterId)
		{
			return new UrlLoader<GetWishedItemsResponse>(null);
		}

		public UrlLoader<GetWishedItemsResponse> AddWishedItem(string itemId, string slotId)
		{
			return new UrlLoader<GetWishedItemsResponse>(null);
		}

		public UrlLoader<GetWishedItemsResponse> CollectWishedItem(string slotId)
		{
			return new UrlLoader<GetWishedItemsResponse>(null);
		}

		public UrlLoader<GetWishedItemsResponse> DonateWishedItem(int characterId, string slotId)
		{
			return new UrlLoader<GetWishedItemsResponse>(null);
		}

		public UrlLoader<GetWishedItemsResponse> FlushWishedItems(int characterId)
		{
			return new UrlLoader<GetWishedItemsResponse>(null);
		}

		public UrlLoader<GetDepartmentsResponse> GetDepartments()
		{
			return new UrlLoader<GetDepartmentsResponse>(null);
		}

		/// <summary>
		/// Department task calls; CollectReward takes slot before dep, the reverse order of
		/// BoostTask and StartTask.
		/// </summary>
		public UrlLoader<OkResponse> BoostTask(string department, int slot)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> StartTask(string dep, int slot)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> CollectReward(int slot, string dep)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// characterIds is a params array; the stub neither reads it nor loads the loader.
		/// </summary>
		public UrlLoader<GetCharacterStateResponse> GetCharacterStates(params int[] characterIds)
		{
			return new UrlLoader<GetCharacterStateResponse>(null);
		}

		public UrlLoader<GetMyCharacterStateResponse> GetMyCharacterState()
		{
			return new UrlLoader<GetMyCharacterStateResponse>(null);
		}

		/// <summary>
		/// One of two SetCharacterInitialData overloads. This one takes the CharacterInitialData
		/// pair and is typed with GetMyCharacterStateResponse; the other, near the end, takes only
		/// a gender and is typed with OkResponse.
		/// </summary>
		public UrlLoader<GetMyCharacterStateResponse> SetCharacterInitialData(CharacterInitialData characterInitialData)
		{
			return new UrlLoader<GetMyCharacterStateResponse>(null);
		}

		public UrlLoader<OkResponse> SaveCharacterClothes(IEnumerable<global::Skinning.Clothes.ClothModel> clothes, int presetId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> SaveCharacterBody(IEnumerable<global::Skinning.BodyParts.BodyPartModel> clothes)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetCharacterInventoryResponse> GetCharacterInventory()
		{
			return new UrlLoader<GetCharacterInventoryResponse>(null);
		}

		public UrlLoader<GetOwnedStaticObjectsResponse> GetOwnedStaticObjects()
		{
			return new UrlLoader<GetOwnedStaticObjectsResponse>(null);
		}

		/// <summary>
		/// cid defaults to -1 when omitted; the stub ignores it.
		/// </summary>
		public UrlLoader<GetCharacterProfileResponse> GetCharacterProfile(int cid = -1)
		{
			return new UrlLoader<GetCharacterProfileResponse>(null);
		}

		public UrlLoader<OkResponse> SaveCharacterPosition(int x, int y)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// rcid defaults to -1 when omitted; like the other chat methods, this returns an unloaded
		/// loader, so no message is sent.
		/// </summary>
		public UrlLoader<OkResponse> SendChatMessage(ChatType chatType, string message, int rcid = -1)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetChatMessagesResponse> GetGlobalChatMessages()
		{
			return new UrlLoader<GetChatMessagesResponse>(null);
		}

		public UrlLoader<GetChatMessagesResponse> GetLocalChatMessages()
		{
			return new UrlLoader<GetChatMessagesResponse>(null);
		}

		public UrlLoader<GetChatMessagesResponse> GetPrivateChatMessages(int rcid)
		{
			return new UrlLoader<GetChatMessagesResponse>(null);
		}

		public UrlLoader<GetChatMessagesResponse> GetConversations()
		{
			return new UrlLoader<GetChatMessagesResponse>(null);
		}

		/// <summary>
		/// messageIds is a params array; nothing is deleted here.
		/// </summary>
		public UrlLoader<OkResponse> DeleteMessages(int rcid, params int[] messageIds)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> DeleteConversation(int rcid)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetLobbiesResponse> GetLobbies(string locType)
		{
			return new UrlLoader<GetLobbiesResponse>(null);
		}

		/// <summary>
		/// Event calls for pricing, creation, listing, joining, leaving and participants all return
		/// unloaded loaders.
		/// </summary>
		public UrlLoader<GetEventsPricingConfigResponse> GetEventsPricingConfig()
		{
			return new UrlLoader<GetEventsPricingConfigResponse>(null);
		}

		public UrlLoader<OkResponse> CreateEvent(EventCreateData eventCreateData)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetEventsResponse> GetEvents()
		{
			return new UrlLoader<GetEventsResponse>(null);
		}

		public UrlLoader<OkResponse> JoinEvent(int id)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> LeaveEvent()
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetEventParticipantsResponse> GetEventParticipants(int eventId)
		{
			return new UrlLoader<GetEventParticipantsResponse>(null);
		}

		public UrlLoader<GetMapInfoResponse> GetMetaMapLocations()
		{
			return new UrlLoader<GetMapInfoResponse>(null);
		}

		public UrlLoader<GetTimeResponse> GetTime()
		{
			return new UrlLoader<GetTimeResponse>(null);
		}

		/// <summary>
		/// The Facebook id and token are accepted and dropped; no link request is made.
		/// </summary>
		public UrlLoader<LinkFacebookAccountResponse> LinkFacebookAccount(string facebookId, string facebookToken)
		{
			return new UrlLoader<LinkFacebookAccountResponse>(null);
		}

		public UrlLoader<OkResponse> UpgradeCloth(string typeName)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> UploadAvatar(byte[] image)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetLookResponse> GetLook(List<int> ids)
		{
			return new UrlLoader<GetLookResponse>(null);
		}

		/// <summary>
		/// Image download is stubbed as well: the loader type is Texture2D, but nothing is fetched
		/// from fullUrl.
		/// </summary>
		public UrlLoader<Texture2D> DownloadImage(string fullUrl)
		{
			return new UrlLoader<Texture2D>(null);
		}

		public UrlLoader<OkResponse> OpenBundle(string bundleId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// Store and purchase calls, including SubmitReceipt, return unloaded loaders, so nothing
		/// is bought here.
		/// </summary>
		public UrlLoader<GetStoreResponse> GetStore()
		{
			return new UrlLoader<GetStoreResponse>(null);
		}

		public UrlLoader<GetBundleForItemResponse> GetBundleForDesiredItem(string id, string type, string pattern)
		{
			return new UrlLoader<GetBundleForItemResponse>(null);
		}

		public UrlLoader<OkResponse> BuyBundleAndOpen(string bundleId, string id, string type, string color)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> BuySoft(string pid)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> BuyBundle(string pid, int productType)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> SubmitReceipt(string store, string transactionId, string payload)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// MoneyExchangeService subscribes its Completed and Failed handlers to the loaders from
		/// this method and GetSoftCurrencyPrice; here those loaders are returned without being
		/// loaded.
		/// </summary>
		public UrlLoader<OkResponse> BuySoftCurrency(int amount)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<SoftCurrencyPriceResponse> GetSoftCurrencyPrice(int amount)
		{
			return new UrlLoader<SoftCurrencyPriceResponse>(null);
		}

		public UrlLoader<GetQuestsResponse> GetQuests()
		{
			return new UrlLoader<GetQuestsResponse>(null);
		}

		/// <summary>
		/// GetInteractionsData here and GetInteractionData further down both return
		/// InitInteractionsServiceResponse loaders and behave identically in this class.
		/// </summary>
		public UrlLoader<InitInteractionsServiceResponse> GetInteractionsData()
		{
			return new UrlLoader<InitInteractionsServiceResponse>(null);
		}

		public UrlLoader<OkResponse> TriggerQuestForUpdate(int questId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> TriggerStageForUpdate(int questId, string stageId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// actionType uses the ClientActions type nested in NetworkService; param is not read here.
		/// </summary>
		public UrlLoader<OkResponse> ActionPerformed(NetworkService.ClientActions actionType, string param)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetQuestsInfoResponse> GetQuestsInfo(IEnumerable<string> questLocks)
		{
			return new UrlLoader<GetQuestsInfoResponse>(null);
		}

		public UrlLoader<OkResponse> SkipQuestStage(int questId, string descriptor)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> QuestDone(int questId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetNpcDefinitionsResponse> GetNpcDefinitions()
		{
			return new UrlLoader<GetNpcDefinitionsResponse>(null);
		}

		public UrlLoader<GetDialogsResponse> GetDialogs()
		{
			return new UrlLoader<GetDialogsResponse>(null);
		}

		public UrlLoader<GetFreeGiftCooldownsResponse> GetFreeGiftCooldowns()
		{
			return new UrlLoader<GetFreeGiftCooldownsResponse>(null);
		}

		public UrlLoader<OkResponse> SendFreeGift(int targetId, string giftId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> SendPaidGift(int targetId, string giftId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// The interaction calls from here through ReplyInteraction are stubs as well.
		/// </summary>
		public UrlLoader<OkResponse> MakeSingleUnaccepable(string interactionId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> MakePairUnaccepable(string interactionId, int targetId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> StartInteracting(int aid)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetObjectsLimitsResponse> GetObjectLimits()
		{
			return new UrlLoader<GetObjectsLimitsResponse>(null);
		}

		public UrlLoader<GetInteractionsDefinitionsResponse> GetInteractionsDefinitions()
		{
			return new UrlLoader<GetInteractionsDefinitionsResponse>(null);
		}

		public UrlLoader<InitInteractionsServiceResponse> GetInteractionData()
		{
			return new UrlLoader<InitInteractionsServiceResponse>(null);
		}

		public UrlLoader<PairRequestResponse> PairInteractionRequest(string interactionId, int targetId)
		{
			return new UrlLoader<PairRequestResponse>(null);
		}

		public UrlLoader<OkResponse> CancelInteractionRequest()
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> ReplyInteraction(int requestId, bool reply)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// Builds a POST request to the base URL plus endpoint and adds each dictionary entry as a
		/// form field; a null dictionary yields a request with no fields. Example: endpoint "x/"
		/// with {"a": "1"} gives the base URL plus "x/", with field a=1. The request is only built
		/// here, not loaded.
		/// </summary>
		public UrlRequest GetRequest(string endpoint, Dictionary<string, string> parameters)
		{
			var request = new UrlRequest(_applicationConfig.Servers.NetworkBaseUrl + endpoint, UrlRequestMethod.POST);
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
		/// Returns exactly what GetRequest(endpoint, null) returns: a POST to the endpoint with no
		/// fields and nothing added for signing.
		/// </summary>
		public UrlRequest GetSignedRequest(string endpoint)
		{
			return GetRequest(endpoint, null);
		}

		/// <summary>
		/// The remaining methods are stubs of the same shape.
		/// </summary>
		public UrlLoader<OkResponse> ReadMessages(int sender)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<GetCollectionDefinitionsResponse> GetCollectionDefinitions()
		{
			return new UrlLoader<GetCollectionDefinitionsResponse>(null);
		}

		public UrlLoader<OkResponse> GetCollectionReward(string collectionId)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> BuyItemsForResources(IEnumerable<IObtainableItem> items)
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// Dance battle calls; SetRoundResult's serialized input is not read here.
		/// </summary>
		public UrlLoader<GetDanceBattleActionDefinitionsResponse> GetDanceBattleActionDefinitions()
		{
			return new UrlLoader<GetDanceBattleActionDefinitionsResponse>(null);
		}

		public UrlLoader<OkResponse> FirstDanceRoundRequest()
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> SetRoundResult(string serializedInput)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<DanceBattleResetResponse> ResetDanceBattle()
		{
			return new UrlLoader<DanceBattleResetResponse>(null);
		}

		/// <summary>
		/// The response type is nested in TutorialDataGetter, so it is written with its full
		/// namespace path.
		/// </summary>
		public UrlLoader<DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter.GetTutorialConfigResponse> GetTutorialConfig()
		{
			return new UrlLoader<DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter.GetTutorialConfigResponse>(null);
		}

		public UrlLoader<GetLeaderBoardResponse> GetGroupLeaderBoard()
		{
			return new UrlLoader<GetLeaderBoardResponse>(null);
		}

		public UrlLoader<GetLeaderBoardResponse> GetGlobalLeaderBoard()
		{
			return new UrlLoader<GetLeaderBoardResponse>(null);
		}

		public UrlLoader<OkResponse> CollectLeaderBoardReward()
		{
			return new UrlLoader<OkResponse>(null);
		}

		/// <summary>
		/// Second StartNewSession overload, taking the session details explicitly; like the
		/// parameterless one, it loads nothing.
		/// </summary>
		public UrlLoader<StartNewSessionResponse> StartNewSession(string endpoint, string userId, string token, string version, string signDataFormatter)
		{
			return new UrlLoader<StartNewSessionResponse>(null);
		}

		/// <summary>
		/// Gender-only overload of SetCharacterInitialData, typed with OkResponse rather than
		/// GetMyCharacterStateResponse.
		/// </summary>
		public UrlLoader<OkResponse> SetCharacterInitialData(CharacterGender characterGender)
		{
			return new UrlLoader<OkResponse>(null);
		}
	}
}
