using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Map.Objects.Characters.Directions;
using Services;
using Services.Inventory;
using Services.Network;
using Services.Network.Responses;
using Skinning.BodyParts;
using Ui.Shop;
using Ui.Utils;
using Ui.YesNoDialog;
using UnityEngine;
using Utils;
using Utils.Network;
using Zenject;

namespace Ui.Customization.BeautySalon
{
	public abstract class AAppearanceCustomizationViewModel<T> : ACustomizationViewModel
		where T : ILookupPart
	{
		[Inject] private CharacterViewModelFactory _characterViewModelFactory;

		[Inject] private Map.MapModel _mapModel;
		[Inject] protected CharacterStateService CharacterStateService;
		[Inject] private UiManager _uiManager;
		[Inject] private ICharacterAvatarImageProvider _characterAvatarImageProvider;
		[Inject] protected ItemInventoryService ItemInventoryService;

		/// <summary>
		/// Character edited during customization; subclasses read and change its parts, and it is
		/// removed from the map when the view closes.
		/// </summary>
		protected ACharacterViewModel DummyCharacterViewModel;
		private Vector3 _initialPosition;
		/// <summary>
		/// Non-null while a save is pending: Apply returns early while it is set, and both result
		/// handlers reset it to null.
		/// </summary>
		private UrlLoader<OkResponse> _saveUrlLoader;

		/// <summary>
		/// Apply reads this once per save and subscribes to the loader it returns.
		/// </summary>
		public abstract UrlLoader<OkResponse> SaveUrlLoader { get; }

		/// <summary>
		/// Parts that Apply checks against AllItems before saving.
		/// </summary>
		public abstract IEnumerable<T> CurrentModelParts { get; }

		/// <summary>
		/// Called after a successful save to carry the edited parts over to the real character.
		/// </summary>
		public abstract void Replace();

		protected AAppearanceCustomizationViewModel()
		{
		}

		protected override void OnPostInject()
		{
			base.OnPostInject();

			CharacterStateService.MyCharacterViewModel.StopWalking();

			ACharacterViewModel aCharacterViewModel =
				_mapModel.GetCharacterById(-CharacterStateService.CharacterId);
			if (aCharacterViewModel == null)
			{
				// Copies id and pattern of every clothing and body part, and the position cut to
				// integers, e.g. (3.7, 5.2) becomes (3, 5).
				DummyCharacterViewModel = _characterViewModelFactory
					.Create<Ui.LoadingUI_Welcome.DummyCharacterViewModel>(
						new CharacterViewModelFactory.VisualizationData(
							CharacterStateService.MyCharacterViewModel.Clothes.GetAll()
								.Select(it =>
									new GetCharacterStateResponse.CharacterLookPartState(
										it.Definition.Id,
										it.Pattern)),
							CharacterStateService.MyCharacterViewModel.Body.GetAll()
								.Select(it =>
									new GetCharacterStateResponse.CharacterLookPartState(
										it.Definition.Id,
										it.Pattern)),
							new Vector2Int((int) CharacterStateService.MyCharacterViewModel.GetPosition().x,
								(int) CharacterStateService.MyCharacterViewModel.GetPosition().y),
							CharacterStateService.MyCharacterViewModel.Gender),
						-CharacterStateService.CharacterId);
				_mapModel.AddCharacter(DummyCharacterViewModel);
			}
			else
			{
				DummyCharacterViewModel = aCharacterViewModel;
			}

			DummyCharacterViewModel.Direction =
				CharacterDirection.S;

			MapObjectFocusComponent.LockForCharacterCustomization();

			// The real position is stored before the move so OnBeforeViewClosed can put the
			// character back.
			_initialPosition = CharacterStateService.MyCharacterViewModel.GetPosition();

			CharacterStateService.MyCharacterViewModel.SetPosition(-1000, -1000, -1000);
		}

		protected sealed override void OnBeforeViewClosed()
		{
			CharacterStateService.MyCharacterViewModel.SetPosition(_initialPosition);

			_mapModel.RemoveCharacter(DummyCharacterViewModel.Id);

			base.OnBeforeViewClosed();
		}

		public override void Apply()
		{
			if (_saveUrlLoader != null)
			{
				return;
			}

			// A part whose matching item (same id and pattern) has Obtained at zero or below stops
			// the save and shows a dialog; confirming opens the shop on bucks offers. Parts with
			// no matching item do not block.
			foreach (T part in CurrentModelParts)
			{
				IItem item = AllItems.FirstOrDefault(j =>
					j.ItemId == part.Definition.Id
					&& j.ColorPattern.Id == part.Pattern);
				if (item != null && item.Obtained.Value <= 0)
				{
					_uiManager.ShowWindow<YesNoDialogView>(new YesNoDialogViewOptions(
						"dialog_title_save_appearance_unavailable",
						"dialog_description_save_appearance_unavailable",
						"dialog_button_save_appearance_unavailable_ok",
						delegate(bool x)
						{
							if (x)
							{
								_uiManager.ShowWindow<ShopView>(
									new ShopViewOptions(Shop.ShopType.Shop, Shop.OfferType.Bucks, null));
							}
						}, "dialog_button_save_appearance_unavailable_cancel", null, null, null));
					return;
				}
			}

			// The loader is kept in the field so the handlers can unsubscribe from it and so Apply
			// can see a save is pending.
			_saveUrlLoader = SaveUrlLoader;
			_saveUrlLoader.Completed += SaveUrlLoaderOnCompleted;
			_saveUrlLoader.Failed += SaveUrlLoaderOnFailed;
		}

		/// <summary>
		/// On failure the loader is cleared and the error logged; the view stays open, so Apply can
		/// be pressed again.
		/// </summary>
		private void SaveUrlLoaderOnFailed(UrlLoader<OkResponse> urlLoader, string s)
		{
			_saveUrlLoader.Completed -= SaveUrlLoaderOnCompleted;
			_saveUrlLoader.Failed -= SaveUrlLoaderOnFailed;
			_saveUrlLoader = null;
			Debug.LogErrorFormat("Failed to save character look {0}", s);
		}

		private void SaveUrlLoaderOnCompleted(UrlLoader<OkResponse> urlLoader)
		{
			_saveUrlLoader.Completed -= SaveUrlLoaderOnCompleted;
			_saveUrlLoader.Failed -= SaveUrlLoaderOnFailed;
			_saveUrlLoader = null;
			// A completed request can still carry a server error; only an error-free response
			// replaces the real parts, refreshes the avatar after 0.1 seconds and closes.
			if (urlLoader.Response.HasError)
			{
				Debug.LogErrorFormat("Failed to save character look {0}", urlLoader.Response.error);
			}
			else
			{
				Replace();
				DelayedCallback delayedCallback = new DelayedCallback();
				delayedCallback.Start(delegate
				{
					_characterAvatarImageProvider.UpdateMyCharacterAvatar();
				}, 0.1f);
				InvokeCloseRequired();
			}
		}

		public override void Cancel()
		{
			InvokeCloseRequired();
		}
	}
}
