/*
 * Builds the interaction menu for another character. Its first level has buttons for chat, the
 * interaction categories, profile, gifts and office, plus several entries built with no action and
 * a false active value. The gift sub-level merges free and paid gift definitions, ordered by each
 * definition's Order. The target id is captured from the view options when the first level is
 * built, and every action closure reads it from the field when it runs. Direct actions are wrapped
 * in AppendClose, while category buttons redraw the menu through InitDrawButtons. A sent gift
 * raises a notification, and a failure is written to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui.ActionMenu;
using Assets.Scripts.Ui.CharacterMenu.Strategy;
using Gifts.Defs;
using Map.Objects.Characters;
using Services;
using Services.CharactersInteractions;
using Services.ChatService;
using static Services.ChatService.Interlocutor;
using Services.Definitions;
using Services.Localization;
using Services.Notifications;
using Ui.Base;
using Ui.Chat;
using Ui.Mainscreen;
using UnityEngine;
using Zenject;
using ChatService = Services.ChatService.ChatService;

namespace Ui.CharacterMenu
{
    public class OthersCharacterMenuViewModel: ACharacterMenuViewModel
    {
		[Inject] private DefinitionService _defs = null;
		[Inject] private GiftService _gifts = null;
		[Inject] private FreeGiftsCooldownService _cooldowns = null;
		[Inject] private INotificationsService _notifications = null;
		[Inject] private Assets.Scripts.Services.ImageManager _images = null;
		[Inject] private ContextMessageManager _messages = null;
		[Inject] private ILocalizationService _localization = null;
		/// <summary>
		/// Same service type as _characterStatsService. This one is used only by the gift-sent
		/// notification.
		/// </summary>
		[Inject] private CharacterStatsService _stats = null;
		[Inject] private global::Utils.DefaultMonoBehaviour _defaultMonoBehaviour = null;
        [Inject] private ChatService _chatService = null;
		[Inject] private CharacterStatsService _characterStatsService = null;

        /// <summary>
        /// Assigned in GetFirstLevelData. Closures read the field at press time, so they act on
        /// whichever target was opened last.
        /// </summary>
        private int _targetId;

		protected override RelationType RelationType
		{
			get { return RelationType.Pair; }
		}

		protected override Func<InteractionDefinition, Action> ActionGenerator
		{
			get
			{
				// Each interaction definition becomes an action that performs it against the
				// current target, wrapped by AppendClose.
				return def => AppendClose(() => InteractionsInitiationService.PerformAction(def, _targetId));
			}
		}

		protected override List<MenuButtonViewModel> GetFirstLevelData( IViewOptions viewOptions )
		{
			// The cast throws InvalidCastException if the options are not ActionMenuViewOptions.
			ActionMenuViewOptions actionMenuViewOptions = ( ActionMenuViewOptions )viewOptions;
		    _targetId = actionMenuViewOptions.MapObjectViewModel.Id;
            // Fetched once here and captured by the chat closure, so the chat uses the stats as
            // they were when the menu was built.
            CharacterStatsModel characterStatsModel = _characterStatsService.GetCharacterStats( _targetId );

			List<MenuButtonViewModel> models = new List<MenuButtonViewModel>();

            //chat
		    models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_whisper",
		        "icon_chat", AppendClose( () =>
                {
                    // Opens the conversation that the storage returns for an interlocutor built
                    // from the captured stats.
                    UiManager.ShowChat( new ChatViewOptions( ChatType.Conversations,
                        _chatService.ConversationsStorage.GetConversation(
                            new InterlocutorInitialData( characterStatsModel.Id, characterStatsModel.Name, 0,
                            (int)characterStatsModel.Gender, false, characterStatsModel.AvatarUri, _characterStatsService ) ) ) );
                } ) ) );

			// flirt
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_flirt",
				"icon_peck", () => InitDrawButtons( ButtonsDataGenerator( ActionType.Flirt ) ) ) );

			// action
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_actions",
					"icon_success", () => InitDrawButtons( ButtonsDataGenerator( ActionType.Actions ) ) ) );

			// greetings
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_greetings",
				"icon_wave", () => InitDrawButtons( ButtonsDataGenerator(ActionType.Greetings))));

			// emosions
			models.Add( new MenuButtonViewModel( "interactions_playercharacter_button_emotions",
				"icon_laugh", () => InitDrawButtons( ButtonsDataGenerator( ActionType.Emotions ) ) ) );

			// dancies
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_dances",
				"icon_dancing", () => InitDrawButtons( ButtonsDataGenerator( ActionType.Dances ) ) ) );

			// add to friendboard
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_friend_add",
				"icon_friendboard",
				null,
				null,
				new DummyStrategy<bool>( false ) ) );

			// dating
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_relationships",
				"icon_dating",
				null,
				null,
				new DummyStrategy<bool>( false ) ) );

			// profile
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_profile",
				"icon_profile", AppendClose( () => UiManager.ShowWindow<Profile.ProfileView>(
				    new Profile.ProfileViewOptions(_targetId) ) ) ) );

			// gifts
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_gifts",
				"icon_gift_bundle", () => InitDrawButtons( GenerateGiftButtonsData() ) ) );

			// office
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_office",
				"icon_office",
                AppendClose(()=> UiManager.ShowWindow<Office.OfficeView>()),
				null,
				new DummyStrategy<bool>( OfficeAvalible ) ) );

			// report
			models.Add( new MenuButtonViewModel( "interactions_othercharacter_button_support",
				"icon_complaint",
				null,
				null,
				new DummyStrategy<bool>( false ) ) );

			// Twelve buttons, in the order they were added above.
			return models;
		}
       private List<MenuButtonViewModel> GenerateGiftButtonsData()
		{
			// Maps each button to its definition's Order. It is filled as a side effect of the
			// Select lambdas below.
			Dictionary<MenuButtonViewModel, int> weights = new Dictionary<MenuButtonViewModel, int>();

			// Lazy, so no button is created until ToList enumerates the chain.
			var freeGiftButtons = _defs.GetFreeGifts()
				.Select( def =>
				{
					MenuButtonViewModel vm = GenerateFreeGiftButton( def );
					weights.Add( vm, def.Order );
					return vm;
				} );

			var paidGiftButtons = _defs.GetPaidGifts()
				.Select( def =>
				{
					MenuButtonViewModel vm = GeneratePaidGiftButton( def );
					weights.Add( vm, def.Order );
					return vm;
				} );

			// OrderBy buffers its whole input before computing keys, so every button is in weights
			// before weights[vm] is read. The sort is stable, so ties keep free-before-paid order.
			// For example, free Order 2 with paid Orders 1 and 2 gives paid 1, then free 2, then
			// paid 2.
			return freeGiftButtons.Concat( paidGiftButtons )
				.OrderBy( vm => weights[vm] )
				.ToList();
		}

		/// <summary>
		/// The fourth argument shows a cooldown notice. The active and free-text strategies each
		/// start a one-second polling coroutine on the shared default MonoBehaviour, and each keeps
		/// running until its Destroy is called.
		/// </summary>
		private MenuButtonViewModel GenerateFreeGiftButton( FreeGiftDefinition def )
		{
			return new MenuButtonViewModel(
				def.ButtonKey,
				"icon_gift_bundle",
				AppendClose( () => _gifts.SendFree( _targetId, def.Id, GenerateSendSuccessHandler( _targetId ), OnSendError ) ),
				() => _messages.ShowNeutral( "notice_gift_on_cooldown" ),
				new ActiveStrategy( _defaultMonoBehaviour, def.Id, _cooldowns ),
                0,
				freeText: new FreeTextStrategy( _defaultMonoBehaviour, def.Id, _cooldowns, _localization ) );
		}

		/// <summary>
		/// Paid gifts are always active. A price part of 0 becomes null, so Soft 0 with Hard 5
		/// passes softPrice null and hardPrice 5.
		/// </summary>
		private MenuButtonViewModel GeneratePaidGiftButton( PaidGiftDefinition def )
		{
			return new MenuButtonViewModel(
				def.ButtonKey,
				"icon_gift_bundle",
				AppendClose( () => _gifts.SendPaid( _targetId, def.Id, GenerateSendSuccessHandler( _targetId ), OnSendError ) ),
				active: new DummyStrategy<bool>( true ),
				softPrice: def.Price.Soft == 0 ? ( int? )null : def.Price.Soft,
				hardPrice: def.Price.Hard == 0 ? ( int? )null : def.Price.Hard);
		}

		/// <summary>
		/// The target's name and the icon are looked up only when the callback runs after a
		/// successful send.
		/// </summary>
		private Action GenerateSendSuccessHandler( int targetId )
		{
			return () => _notifications.ShowNotification( new NotificationShowOptions(
				NotificationType.Basic,
				Color.gray,
				"notification_result_gift_sent",
				_stats.GetCharacterStats( targetId ).Name,
				_images.GetSprite( Assets.Scripts.Services.ImageManager.SpriteType.InteractionMenu, "icon_gift_bundle" ),
				NotificationShowOptions.IconModeEnum.Icon ) );
		}
		/// <summary>
		/// Failures are only logged and are not shown to the user.
		/// </summary>
		private void OnSendError( string error )
		{
			Debug.LogError( "Failed to send gift: " + error );
		}
	}
}
