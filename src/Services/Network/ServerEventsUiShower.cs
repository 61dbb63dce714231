/*
 * Each reward push goes through a shared path that builds reward window options and then either
 * shows the window at once or holds it until the stats fly-in animation finishes. Department
 * rewards and event-end rewards carry a Rewards object, while level-ups carry the whole response,
 * so OnRewardReceived has two overloads. Event invites wait half a second, look the event up in
 * EventManager, and offer a yes/no dialog that can open the events window.
 */
namespace Services.Network {
	using Events;
	using Network.Responses.MultiplayerService;
	using UnityEngine;
	using System;
	using Network.Responses;
	using System.Linq;
	using Utils;
	using Zenject;
	
	/// <summary>
	/// Turns server pushes (department rewards, level-ups, event rewards, event invites) into windows. Subscribes
	/// itself after injection and unsubscribes when the main scene signals it is about to be
	/// destroyed.
	/// </summary>
	public class ServerEventsUiShower {
		[Inject] private MultiplayerService _multiplayerService;
		[Inject] private Ui.UiManager _uiManager;
		[Inject] private StatsFlyInAnimationService _statsFlyInAnimationService;
		[Inject] private EventManager _eventManager;
		[Inject] private Ui.EventCreate.EventViewModel.EventViewModelFactory _eventViewModelFactory;
		[Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
	
		/// <summary>
		/// Zenject calls this after field injection, so every injected dependency is set before the
		/// handlers are attached.
		/// </summary>
		[Inject]
		private void OnPostInject() {
			Subscribe();
		}
	
		private void Subscribe() {
			_mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
			_multiplayerService.OfficeDepartmentRewardReceived += MultiplayerServiceOnOfficeDepartmentRewardReceived;
			_multiplayerService.CharacterLevelChanged += MultiplayerServiceOnCharacterLevelChanged;
			_multiplayerService.EventRewardReceived += MultiplayerServiceOnEventRewardReceived;
			_multiplayerService.EventInviteReceived += OnEventInviteReceived;
		}
	
		private void Unsubscribe() {
			_mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
			_multiplayerService.OfficeDepartmentRewardReceived -= MultiplayerServiceOnOfficeDepartmentRewardReceived;
			_multiplayerService.CharacterLevelChanged -= MultiplayerServiceOnCharacterLevelChanged;
			_multiplayerService.EventRewardReceived -= MultiplayerServiceOnEventRewardReceived;
			_multiplayerService.EventInviteReceived -= OnEventInviteReceived;
		}
		
		/// <summary>
		/// Only OnPostInject subscribes, so after this runs the instance reacts to no further
		/// pushes.
		/// </summary>
		private void MainSceneIsGoingToDestroySignalListener() {
			Unsubscribe();
		}
	
		private void MultiplayerServiceOnOfficeDepartmentRewardReceived(global::Network.Responses.MultiplayerService.OfficeDepartmentRewardUpdate officeDepartmentRewardUpdate) {
			OnRewardReceived(officeDepartmentRewardUpdate.Rewards, RewardType.Department);
		}
	
		private void MultiplayerServiceOnCharacterLevelChanged(CharacterLevelChangedResponse characterLevelChangedResponse) {
			OnRewardReceived(characterLevelChangedResponse, RewardType.LevelUp);
		}
	
		private void MultiplayerServiceOnEventRewardReceived(CharacterLevelChangedResponse.Rewards rewards) {
			OnRewardReceived(rewards, RewardType.EventEnd);
		}
	
		private void OnEventInviteReceived(InviteData inviteData) {
			// The lookup runs 0.5 seconds later, so it sees EventManager's event list as it is at
			// that moment rather than when the invite arrived.
			var timerDelayedCallback = new DelayedCallback();
			timerDelayedCallback.Start(() => { GetValue(inviteData); }, 0.5f);
		}
	
		private void GetValue(InviteData inviteData) {
			// Matches on event id; if no event has that id, the invite is dropped and no window
			// opens.
			var targetEvent = _eventManager.Events.FirstOrDefault(it => it.id == inviteData.Id);
			if (targetEvent != null) {
				_uiManager.ShowWindow<Ui.YesNoDialog.YesNoDialogView>(new Ui.YesNoDialog.YesNoDialogViewOptions(new Ui.YesNoDialog.YesNoDialogViewOptions.KeySet("dialog_title_event_created_at_home", "dialog_description_event_created_at_home", "dialog_button_event_created_at_home_ok", "dialog_button_event_created_at_home_cancel"),
				                                                                                                delegate(bool yesButtonWasPressed) {
																					                                                                   // Only a yes answer opens the events window, using a
																					                                                                   // view model built for the matched event.
																					                                                                   if (yesButtonWasPressed) {
																						                                                                   _uiManager.ShowWindow<Ui.Events.EventsView>(new Ui.Events.EventsViewOptions(_eventViewModelFactory.Create(targetEvent)));
																					                                                                   }
																				                                                                   }));
			}
		}
		
		private void OnRewardReceived(CharacterLevelChangedResponse.Rewards rewards, RewardType rewardType) {
			var eventRewardViewOptions = new Ui.Reward.RewardViewOptions(rewards, rewardType);

			// While the fly-in animation runs, the window is deferred to AnimationEnded instead of
			// opening over it.
			if (_statsFlyInAnimationService.AnimationInProgress) {
				Action bufferAction = () =>
				                      {
					                      _uiManager.ShowWindow<Ui.Reward.RewardView>(eventRewardViewOptions);
				                      };

				// This lambda reads the captured variable after the += below has run, so it
				// removes the combined delegate and the handler fires exactly once. Several
				// rewards arriving during one animation each add their own one-shot handler, and
				// all of them open when it ends, in the order they were added.
				bufferAction += () => { _statsFlyInAnimationService.AnimationEnded -= bufferAction; };

				_statsFlyInAnimationService.AnimationEnded += bufferAction;
			} else {
				_uiManager.ShowWindow<Ui.Reward.RewardView>(eventRewardViewOptions);
			}
		}
		
		/// <summary>
		/// Same deferral as the Rewards overload, but the view options are built from the whole
		/// level-change response.
		/// </summary>
		private void OnRewardReceived(CharacterLevelChangedResponse response, RewardType rewardType) {
			var eventRewardViewOptions = new Ui.Reward.RewardViewOptions(response, rewardType);

			if (_statsFlyInAnimationService.AnimationInProgress) {
				Action bufferAction = () =>
				                      {
					                      _uiManager.ShowWindow<Ui.Reward.RewardView>(eventRewardViewOptions);
				                      };

				bufferAction += () => { _statsFlyInAnimationService.AnimationEnded -= bufferAction; };

				_statsFlyInAnimationService.AnimationEnded += bufferAction;
			} else {
				_uiManager.ShowWindow<Ui.Reward.RewardView>(eventRewardViewOptions);
			}
		}
	}
}
