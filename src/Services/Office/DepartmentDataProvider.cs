/*
 * Holds one office department's server data and keeps it current from multiplayer updates. After
 * injection it builds a TaskDataProvider for each entry in the data's tasks list, and it derives
 * the department status again whenever any task changes. Level, experience, reward and task
 * updates are written into DepartmentData, and DataChanged tells listeners to refresh.
 * Subscriptions end on the main scene destroy signal or through Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Map.Objects.Characters;
using Network.Responses;
using Services.Network;
using Services.Network.Responses;
using Ui.Office;
using Zenject;

namespace Services.Office
{
	public class DepartmentDataProvider
	{
		[Inject] private CharacterStateService _characterStateService;

		[Inject] private TaskDataProvider.Factory _taskDataProviderFactory;

		[Inject] private MultiplayerService _multiplayerService;

		[Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

		public event Action DataChanged = () => { };

		private readonly List<TaskDataProvider> _taskDataProviders = new List<TaskDataProvider>();

		/// <summary>
		/// Maps server state codes: 1 is ReadyToStart, 2 is InProgress, 3 is ReadyForCollection.
		/// Any other value makes the Status getter throw KeyNotFoundException.
		/// </summary>
		private readonly static Dictionary<int, DepartmentStatus> IntToStatusesMapper = new Dictionary<int, DepartmentStatus>
		{
			{ 1, DepartmentStatus.ReadyToStart },
			{ 2, DepartmentStatus.InProgress },
			{ 3, DepartmentStatus.ReadyForCollection }
		};

		public readonly static Dictionary<DepartmentStatus, int> StatusToIntMapper = new Dictionary<DepartmentStatus, int>();

		/// <summary>
		/// Builds the reverse map once from the forward one so both stay consistent; a duplicate
		/// status would throw on Add.
		/// </summary>
		static DepartmentDataProvider()
		{
			foreach (KeyValuePair<int, DepartmentStatus> keyValuePair in IntToStatusesMapper)
			{
				StatusToIntMapper.Add(keyValuePair.Value, keyValuePair.Key);
			}
		}

		public DepartmentDataProvider(GetDepartmentsResponse.Department departmentData)
		{
			DepartmentData = departmentData;
		}

		public GetDepartmentsResponse.Department DepartmentData { get; private set; }

		public IEnumerable<TaskDataProvider> TaskDataProviders { get { return _taskDataProviders; } }

		/// <summary>
		/// The most advanced task state wins: any ReadyForCollection task beats any InProgress one,
		/// otherwise the status is ReadyToStart. E.g. tasks InProgress and ReadyForCollection give
		/// ReadyForCollection, and no tasks give ReadyToStart. The setter raises DataChanged even
		/// when the state is unchanged.
		/// </summary>
		private void TaskDataProviderOnDataChanged()
		{
			if (_taskDataProviders.Any(it => it.TaskStatus == TaskStatus.ReadyForCollection))
			{
				Status = DepartmentStatus.ReadyForCollection;
				return;
			}

			if (_taskDataProviders.Any(it => it.TaskStatus == TaskStatus.InProgress))
			{
				Status = DepartmentStatus.InProgress;
				return;
			}

			Status = DepartmentStatus.ReadyToStart;
		}

		[Inject]
		private void OnPostInject()
		{
			Subscribe();
		}

		private void Subscribe()
		{
			_mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
			_characterStateService.CharacterStatsModel.CharacterLevelChanged += OnCharacterLevelChanged;

			_multiplayerService.OfficeDepartmentStateUpgraded += OnOfficeDepartmentStateUpgraded;
			_multiplayerService.OfficeDepartmentTasksUpgraded += OnOfficeDepartmentTasksUpgraded;
			_multiplayerService.OfficeDepartmentRewardReceived += OnOfficeDepartmentRewardReceived;

			// Providers are added in the order of DepartmentData.tasks, so list positions line up
			// with the integer keys OnOfficeDepartmentTasksUpgraded uses as indexes.
			foreach (GetTasksResponse.Task task in DepartmentData.tasks)
			{
				TaskDataProvider taskDataProvider = _taskDataProviderFactory.Create(task, this);
				taskDataProvider.DataChanged += TaskDataProviderOnDataChanged;
				_taskDataProviders.Add(taskDataProvider);
			}
		}

		private void Unsubscribe()
		{
			_mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);

			_characterStateService.CharacterStatsModel.CharacterLevelChanged -= OnCharacterLevelChanged;
			_multiplayerService.OfficeDepartmentStateUpgraded -= OnOfficeDepartmentStateUpgraded;
			_multiplayerService.OfficeDepartmentTasksUpgraded -= OnOfficeDepartmentTasksUpgraded;
			_multiplayerService.OfficeDepartmentRewardReceived -= OnOfficeDepartmentRewardReceived;
			_taskDataProviders.ForEach(x => x.DataChanged -= TaskDataProviderOnDataChanged);
			_taskDataProviders.Clear();
		}

		private void MainSceneIsGoingToDestroySignalListener()
		{
			Unsubscribe();
		}

		private void OnOfficeDepartmentRewardReceived(global::Network.Responses.MultiplayerService.OfficeDepartmentRewardUpdate officeDepartmentRewardUpdate)
		{
			DepartmentData.reward = officeDepartmentRewardUpdate.NextRewardsReward;
			DataChanged();
		}

		/// <summary>
		/// Each key in the update is used as an index into _taskDataProviders; a key outside the
		/// list throws ArgumentOutOfRangeException.
		/// </summary>
		private void OnOfficeDepartmentTasksUpgraded(global::Network.Responses.MultiplayerService.OfficeDepartmentTasksUpdate officeDepartmentTasksUpdate)
		{
			if (officeDepartmentTasksUpdate.Department != DepartmentData.dep_id)
				return;
			foreach (KeyValuePair<int, GetTasksResponse.Task> keyValuePair in officeDepartmentTasksUpdate.Tasks)
			{
				_taskDataProviders[keyValuePair.Key].Reinit(keyValuePair.Value);
			}
		}

		/// <summary>
		/// Applies only when both the character id and the department id match this provider.
		/// </summary>
		private void OnOfficeDepartmentStateUpgraded(Services.Network.Responses.MultiplayerService.OfficedepartmentStatsUpdate officedepartmentStatsUpdate)
		{
			if (officedepartmentStatsUpdate.CharacterId != _characterStateService.CharacterId) return;
			if(officedepartmentStatsUpdate.Department != DepartmentData.dep_id)
				return;

			DepartmentData.next_level = officedepartmentStatsUpdate.NextLevelExp;
			DepartmentData.current_exp = officedepartmentStatsUpdate.Experience;
			DepartmentData.level = officedepartmentStatsUpdate.Level;
			DataChanged();
		}

		private void OnCharacterLevelChanged(CharacterStatsModel characterStatsModel)
		{
			DataChanged();
		}
		
		public void Clear()
		{
			Unsubscribe();
		}

		/// <summary>
		/// Compares the current character level with require_level, e.g. level 5 against
		/// require_level 5 gives true and level 4 gives false.
		/// </summary>
		public bool Avaliable
		{
			get
			{
				int characterLevel = _characterStateService.CharacterStatsModel.Level;
				return characterLevel >= DepartmentData.require_level;
			}
		}

		public DepartmentStatus Status
		{
			get { return IntToStatusesMapper[DepartmentData.state]; }

			private set
			{
				DepartmentData.state = StatusToIntMapper[value];
				DataChanged();
			}
		}

		public bool MaxLevelReached
		{
			get { return DepartmentData.level >= DepartmentData.max_level; }
		}

		/// <summary>
		/// Zenject builds instances with injection, so OnPostInject has run and the task providers
		/// exist once Create returns.
		/// </summary>
		public class Factory : PlaceholderFactory<GetDepartmentsResponse.Department, DepartmentDataProvider>
		{
		}
	}
}
