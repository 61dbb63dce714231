/*
 * Shows quest notifications and remembers which quest each one belongs to by its Guid. Clicking a
 * notification opens QuestsView for that quest, and closing it forgets the mapping. Removing a
 * quest hides all notifications still mapped to it.
 */
namespace Services.Quests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.Services;
    using Common;
    using Localization;
    using Notifications;
    using Ui;
    using Ui.Quests;
    using UnityEngine;
    using Zenject;

    public class QuestsNotificator
    {
      [Inject] private INotificationsService _notificationsService;
      [Inject] private ILocalizationService _localizationService;
      [Inject] private ImageManager _imageManager;
      [Inject] private ResourceProvider _resourceProvider;
      [Inject] private UiManager _uiManager;
      [Inject] private QuestsManager _questsManager;

      public enum QuestNotificationType
      {
        QuestCompleted,
        QuestFailed,
        StageFailed,
        StageCompleted,
        StageHalf,
        QuestAdded
      }

      /// <summary>
      /// Maps notification Guid to quest; Notify fills it and only OnNotificationClosed removes
      /// entries.
      /// </summary>
      private readonly Dictionary<Guid, Quest> _notifications = new Dictionary<Guid, Quest>();
      
      
      /// <summary>
      /// Localization key per notification type. Notify indexes it directly, so a type without an
      /// entry throws KeyNotFoundException.
      /// </summary>
      public Dictionary<QuestNotificationType, string> _notificationKeys
        = new Dictionary<QuestNotificationType, string> {
          {QuestNotificationType.QuestFailed, "notification_quest_failed"},
          {QuestNotificationType.QuestCompleted, "notification_quest_completed"},
          {QuestNotificationType.StageFailed, "notification_quest_progress_failed"},
          {QuestNotificationType.StageHalf, "notification_quest_progress_half"},
          {QuestNotificationType.StageCompleted, "notification_quest_progress_full"},
          {QuestNotificationType.QuestAdded, "notification_quest_new"}
        };
      
      [Inject]
      private void OnPostInject(){
        _notificationsService.Closed += OnNotificationClosed;
        _notificationsService.Accepted += OnNotificationClicked;
        _questsManager.QuestRemoved += OnQuestRemoved;
      }

      /// <summary>
      /// The matches are copied with ToList first. If hiding leads to OnNotificationClosed removing
      /// an entry, the loop is then not enumerating the dictionary being changed.
      /// </summary>
      private void OnQuestRemoved(Quest quest)
      {
        var list = _notifications.Where(it => it.Value == quest).ToList();
        foreach (var keyValuePair in list)
        {
          _notificationsService.HideNotification(keyValuePair.Key);
        }
      }

      /// <summary>
      /// Guids not in the map are ignored.
      /// </summary>
      private void OnNotificationClicked(Guid guid)
      {
        if (_notifications.TryGetValue(guid, out Quest quest))
          _uiManager.ShowWindow<QuestsView>(new QuestsViewOptions(quest));
      }

      private void OnNotificationClosed(Guid guid)
      {
        if (_notifications.ContainsKey(guid)) _notifications.Remove(guid);
      }

      /// <summary>
      /// The Guid returned by the service becomes the key, so a later click or close can be traced
      /// back to this quest.
      /// </summary>
      public void Notify(Quest quest, QuestNotificationType notificattionType)
      {
        var guid =  _notificationsService.ShowNotification(new NotificationShowOptions(
          NotificationType.Yes,
          Color.gray,
          _notificationKeys[notificattionType],
          _localizationService.Translate(quest.QuestData.Def.Title),
          _imageManager.GetSprite(ImageManager.SpriteType.QuestIcons, quest.QuestData.Def.Icon),
          NotificationShowOptions.IconModeEnum.Icon,
          _resourceProvider.QuestNotificationButtonSpriteSet));
        
        _notifications[guid] = quest;
      }
    }
}
