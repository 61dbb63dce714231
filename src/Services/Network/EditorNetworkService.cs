using System;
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
	/// <summary>
	/// Editor implementation of INetworkService: most calls return a loader with no request, and
	/// object placement is applied locally.
	/// </summary>
	public class EditorNetworkService : INetworkService
	{
		[Inject]
		private MapModel _mapModel;
		[Inject]
		private MultiplayerService _multiplayerService;
		[Inject]
		private ApplicationConfig _applicationConfig;

		public UrlLoader<OkResponse> RelocateObject(int id, Vector2Int newPosition, StaticObjectRotation rotation)
		{
			return new UrlLoader<OkResponse>(null);
		}

		public UrlLoader<OkResponse> StoreObject(int id)
		{
			// Issues a real GET to the auth token endpoint on the configured server, although the
			// object id is not used.
			UrlRequest request = new UrlRequest(_applicationConfig.Servers.NetworkBaseUrl + "auth/get_token/", UrlRequestMethod.GET);
			UrlLoader<OkResponse> loader = new UrlLoader<OkResponse>(null);
			loader.Load(request);

			return loader;
		}

		public UrlLoader<OkResponse> SetObject(string oid, string pattern, Vector2Int position, StaticObjectRotation rotation)
		{
			// Looks for the lowest id from 1 to 998 that no map object uses; First throws when
			// nothing matches, and that throw marks the id as free.
			var models = _mapModel.GetAllObjects();
			var id = 0;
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

			// If every id is taken, id stays at 998 after the loop; this guard only trips when
			// that value equals RESERVED_ID.
			if(id == StaticObjectModel.RESERVED_ID)
			{
				throw new Exception("too many objects on the map");
			}
			
			// Sends a fake server response straight to the multiplayer service, so the object
			// appears as if the server had confirmed it.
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
			
			return new UrlLoader<OkResponse>(null);
		}
	}
}
