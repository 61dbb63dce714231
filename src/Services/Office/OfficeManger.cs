/*
 * Builds and holds a DepartmentDataProvider for each department the server sends, and turns task
 * progress into notifications. For each task already in progress it schedules a local notification
 * for the time left. When a task becomes ready for collection, it shows an in-game notification
 * and records its GUID, so a click can open the DepartmentView at that task. Uninit clears every
 * provider's subscriptions and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Common;
using Initialization;
using Services.Localization;
using Services.Network.Responses;
using Services.Notifications;
using Ui;
using Ui.Department;
using Ui.Office;
using Zenject;

namespace Services.Office
{
	public class OfficeManger : AReinitableService<InitOfficeManagerTask>
	{
		[Inject] private INotificationsService _notificationsService;

		[Inject] private DepartmentDataProvider.Factory _departmentDataProviderFactory;

		[Inject] private ILocalizationService _localizationService;

		[Inject] private UiManager _uiManager;

		[Inject] private ImageManager _imageManager;

		[Inject] private ResourceProvider _resourceProvider;

		[Inject] private LocalNotificationsService _localNotificationsService;
		
		private readonly List<DepartmentDataProvider> _departmentDataProviders = new List<DepartmentDataProvider>();

		private readonly Dictionary<Guid, TaskDataProvider> _notifications = new Dictionary<Guid, TaskDataProvider>();

		[Inject]
		private void OnPostInject()
		{
			_notificationsService.Closed += OnNotificationClosed;
			_notificationsService.Accepted += OnNotificationClicked;
		}

		public void Init(List<GetDepartmentsResponse.Department> departmentsData)
		{
			Init();
			
			foreach (GetDepartmentsResponse.Department department in departmentsData)
			{
				// The factory runs the provider's injection, so TaskDataProviders is already
				// filled when the next line subscribes to it.
				DepartmentDataProvider departmentDataProvider = _departmentDataProviderFactory.Create(department);
				_departmentDataProviders.Add(departmentDataProvider);
				departmentDataProvider.TaskDataProviders.ToList().ForEach(it => it.TaskIsReadyForCollection += ItOnTaskIsReadyForCollection);

				IEnumerable<TaskDataProvider> taskDataProviders = departmentDataProvider.TaskDataProviders.Where(taskDataProvider=>taskDataProvider.TaskStatus == TaskStatus.InProgress);
				foreach (TaskDataProvider taskDataProvider in taskDataProviders)
				{
					// One local notification per in-progress task, scheduled LeftBeforeEndTimeSpan
					// ahead, all with the same translated text.
					_localNotificationsService.CreateNotification(taskDataProvider.TaskData.LeftBeforeEndTimeSpan, _localizationService.Translate("push_description_office_task_completed"));
				}
			}
		}

		protected override void Uninit()
		{
			_departmentDataProviders.ForEach(it => it.Clear());
			_departmentDataProviders.Clear();
		}

		public IEnumerable<DepartmentDataProvider> Departments { get { return _departmentDataProviders; } }

		private void OnNotificationClicked(Guid guid)
		{
			TaskDataProvider taskDataProvider;
			if (_notifications.TryGetValue(guid, out taskDataProvider))
			{
				// Opens at the task's own department and Index; the GUID stays mapped until the
				// notification is closed.
				_uiManager.ShowWindow<DepartmentView>(new DepartmentViewOptions(taskDataProvider.DepartmentDataProvider, taskDataProvider.Index));

			}
		}
		
		private void OnNotificationClosed(Guid guid)
		{
			if (_notifications.ContainsKey(guid))
			{
				_notifications.Remove(guid);
			}
		}

		private void ItOnTaskIsReadyForCollection(TaskDataProvider taskDataProvider)
		{
			// The sprite key is the icon name up to its first dot, e.g. "desk.png" becomes "desk";
			// the returned GUID is then mapped to the task for click handling.
			Guid guid = _notificationsService.ShowNotification(
				new NotificationShowOptions(NotificationType.Yes,
					UnityEngine.Color.white,
					"notification_task_completed",
					_localizationService.Translate(taskDataProvider.TaskData.title.name_i18n_key),
					_imageManager.GetSprite(ImageManager.SpriteType.OfficeTasks, taskDataProvider.TaskData.title.icon_name.Split(new[] { '.' }).First()),
					NotificationShowOptions.IconModeEnum.ImageTmp,
					_resourceProvider.OfficeNotificationButtonSpriteSet));

			_notifications[guid] = taskDataProvider;
		}
	}
}
