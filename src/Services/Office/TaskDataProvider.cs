/*
 * Wraps one office task record from the server and keeps its status in step with a timer and
 * network calls. The status is stored in the record as an int and read through two static maps.
 * Setting TaskStatus stamps the start time, fires events, and starts or stops a per-task coroutine
 * that moves an in-progress task to ReadyForCollection when its duration runs out. Start, boost
 * and collect each send a request and change status only on a response without an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Services.Localization;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils;
using Utils.Network;
using Zenject;
using TaskStatus = Ui.Office.TaskStatus;

namespace Services.Office
{
	public class TaskDataProvider
	{
		public TaskDataProvider(GetTasksResponse.Task taskData, DepartmentDataProvider departmentDataProvider)
		{
			TaskData = taskData;
			DepartmentDataProvider = departmentDataProvider;
		}

		public GetTasksResponse.Task TaskData { get; private set; }

		public event Action DataChanged = () => { };

		public event Action<TaskDataProvider> TaskIsReadyForCollection = taskDataProvider => { };

		public DepartmentDataProvider DepartmentDataProvider { get; private set; }

		public event Action RewardCollected = () => { };

		/// <summary>
		/// Server codes 1 to 4 map to the four statuses; an unmapped code makes the TaskStatus
		/// getter throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<int, TaskStatus> IntToStatusMaping;
		private static readonly Dictionary<TaskStatus, int> StatusToIntMapping;
		[Inject]
		private DefaultMonoBehaviour _defaultMonoBehaviour;
		[Inject]
		private NetworkService _networkService;
		[Inject]
		private ILocalizationService _localizationService;
		[Inject]
		private LocalNotificationsService _localNotificationsService;
		private Coroutine _coroutine;

		static TaskDataProvider()
		{
			IntToStatusMaping = new Dictionary<int, TaskStatus>()
			{
				{
					1,
					TaskStatus.ReadyToStart
				},
				{
					2,
					TaskStatus.InProgress
				},
				{
					3,
					TaskStatus.ReadyForCollection
				},
				{
					4,
					TaskStatus.Done
				}
			};
			StatusToIntMapping = new Dictionary<TaskStatus, int>();
			foreach (var taskStatusPair in IntToStatusMaping)
			{
				StatusToIntMapping.Add(taskStatusPair.Value, taskStatusPair.Key);
			}
		}

		[Inject]
		private void OnPostInject()
		{
			// A task that is already in progress when injected starts being watched right away.
			CheckForMonitoring();
		}

		private void CheckForMonitoring()
		{
			if (TaskStatus == TaskStatus.InProgress)
			{
				// A watcher already running gives way, so one task never has two.
				if (_coroutine != null)
				{
					_defaultMonoBehaviour.StopCoroutine(_coroutine);
				}
				_coroutine = _defaultMonoBehaviour.StartCoroutine(TaskMonitor());
			}
			else
			{
				if (_coroutine != null)
				{
					Debug.LogFormat("Killed coroutine watching {0}", TaskData.title.name_i18n_key);
					_defaultMonoBehaviour.StopCoroutine(_coroutine);
				}
			}
		}

		private IEnumerator TaskMonitor()
		{
			var now = DateTime.UtcNow.ToUnixTime();
			// Remaining seconds are duration minus time since start, e.g. duration 300, started at
			// 1000 and now 1100 gives 200.
			var time = (float) (TaskData.duration - (now - TaskData.started_ts));
			Debug.LogFormat("Started monitoring '{0}' task. Waiting for {1} seconds.", TaskData.title.name_i18n_key, time);
			while (time > 0)
			{
				now = DateTime.UtcNow.ToUnixTime();
				time = (float) (TaskData.duration - (now - TaskData.started_ts));
				// Remaining time is recomputed before each one-second wait, so the status changes
				// a second or two after the deadline rather than exactly on it.
				yield return new WaitForSeconds(1);
			}
			Debug.LogFormat("Will set ready for collection status to task '{0}'", TaskData.title.name_i18n_key);
			TaskStatus = TaskStatus.ReadyForCollection;
			_coroutine = null;
			yield return null;
		}

		public TaskStatus TaskStatus
		{
			get { return IntToStatusMaping[TaskData.status]; }
			// The status is written first so CheckForMonitoring sees the new value, and
			// DataChanged fires last, after the start stamp, RewardCollected and
			// TaskIsReadyForCollection, so listeners read settled data.
			set
			{
				TaskData.status = StatusToIntMapping[value];
				if (value == TaskStatus.InProgress)
				{
					// Entering InProgress restarts the clock from the local UTC time, which
					// TaskMonitor and BoostPrice measure against.
					TaskData.started_ts = DateTime.UtcNow.ToUnixTime();
				}
				if (value == TaskStatus.Done)
				{
					RewardCollected();
				}
				CheckForMonitoring();
				if (value == TaskStatus.ReadyForCollection)
				{
					TaskIsReadyForCollection(this);
				}
				DataChanged();
			}
		}

		public int Index
		{
			get
			{
				// The position in the department's list identifies the task in server calls; the
				// cast needs the list to be a List<TaskDataProvider>, and a provider not in it
				// yields -1.
				var tasks = (List<TaskDataProvider>) DepartmentDataProvider.TaskDataProviders;
				return tasks.IndexOf(this);
			}
		}

		public void Boost()
		{
			var loader = _networkService.BoostTask(TaskData.department, Index);
			loader.Completed += BoostCompleted;
			loader.Failed += BoostFailed;
		}

		private void BoostFailed(UrlLoader<OkResponse> urlLoader, string s)
		{
			urlLoader.Completed -= BoostCompleted;
			urlLoader.Failed -= BoostFailed;
			Debug.LogErrorFormat("Failed to boost task {0}", s);
		}

		private void BoostCompleted(UrlLoader<OkResponse> urlLoader)
		{
			urlLoader.Completed -= BoostCompleted;
			urlLoader.Failed -= BoostFailed;
			if (urlLoader.Response.HasError)
			{
				Debug.LogErrorFormat("failed to collect Reward {0}", urlLoader.Response.error);
				return;
			}

			// A successful boost moves the task straight to ReadyForCollection, skipping the
			// remaining wait.
			TaskStatus = TaskStatus.ReadyForCollection;
		}

		public void CollectReward()
		{
			var loader = _networkService.CollectReward(Index, TaskData.department);
			loader.Completed += OnRewardCollectionCompleted;
			loader.Failed += OnRewardCollectionFailed;
		}

		private void OnRewardCollectionFailed(UrlLoader<OkResponse> loader, string error)
		{
			loader.Completed -= OnRewardCollectionCompleted;
			loader.Failed -= OnRewardCollectionFailed;
			Debug.LogErrorFormat("failed to start task {0}", error);
		}

		private void OnRewardCollectionCompleted(UrlLoader<OkResponse> loader)
		{
			loader.Completed -= OnRewardCollectionCompleted;
			loader.Failed -= OnRewardCollectionFailed;
			if (loader.Response.HasError)
			{
				Debug.LogErrorFormat("failed to collect Reward {0}", loader.Response.error);
				return;
			}

			TaskStatus = TaskStatus.Done;
		}

		public void StartTask()
		{
			var loader = _networkService.StartTask(TaskData.department, Index);
			loader.Completed += OnStartingTaskCompleted;
			loader.Failed += OnStartingTaskFailed;
		}

		private void OnStartingTaskFailed(UrlLoader<OkResponse> loader, string error)
		{
			loader.Completed -= OnStartingTaskCompleted;
			loader.Failed -= OnStartingTaskFailed;
			Debug.LogErrorFormat("failed to start task {0}", error);
		}

		private void OnStartingTaskCompleted(UrlLoader<OkResponse> loader)
		{
			loader.Completed -= OnStartingTaskCompleted;
			loader.Failed -= OnStartingTaskFailed;
			if (loader.Response.HasError)
			{
				Debug.LogErrorFormat("failed to start task {0}", loader.Response.error);
				return;
			}

			TaskStatus = TaskStatus.InProgress;
			// The local notification is scheduled for the full duration, matching the start time
			// the setter has just stamped.
			_localNotificationsService.CreateNotification(TimeSpan.FromSeconds(TaskData.duration), _localizationService.Translate("push_description_office_task_completed"));
		}

		public void Reinit(GetTasksResponse.Task taskValue)
		{
			// Replaces data and lets CheckForMonitoring start or stop the watcher for the new
			// status.
			TaskData = taskValue;
			CheckForMonitoring();
			DataChanged();
		}

		/// <summary>
		/// Zenject factory taking the task record and its department; instances it creates get
		/// their injected fields and OnPostInject from the container.
		/// </summary>
		public class Factory : PlaceholderFactory<GetTasksResponse.Task, DepartmentDataProvider, TaskDataProvider>
		{
		}

		public int BoostPrice
		{
			get
			{
				var durationInMinutes = (double) TaskData.duration / 60;
				var now = (int) DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
				// The price scales the soft-currency reward by the share of whole minutes still
				// left: duration 600 s, reward 100 and 240 s elapsed give 10 minutes with ceil(6)
				// left, so echo is 100*6/10 = 60.
				var echo = TaskData.reward.money.soft_currency * System.Math.Ceiling(durationInMinutes - ((double) (now - TaskData.started_ts) / 60)) / durationInMinutes;
				// Continuing: 60/50 = 1.2, 60^0.1 is about 1.506, so the factor is 1 + 0.05 -
				// 0.01506 = 1.035, and ceil(1.2 * 1.035 = 1.24) gives a price of 2.
				return (int) System.Math.Ceiling((echo / 50) * (1 + (0.05f - (System.Math.Pow(echo, 0.1) / 100))));
			}
		}
	}
}
