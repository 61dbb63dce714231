/*
 * Two notification contracts that share Guid handles. The data side raises NotificationRequired
 * and Hide and receives Accept, Reject and Close by Guid. The service side returns a Guid from
 * ShowNotification, takes that Guid in HideNotification, and raises Closed, Accepted and Rejected
 * with it.
 */
using System;
using Ui.ActionMenu;

namespace Services.Notifications
{
  public interface INotificationServiceData {
    event Action<NotificationData> NotificationRequired;
    event Action<Guid> Hide;

    void Accept(Guid guid);
    void Reject(Guid guid);
    void Close(Guid guid);
  }
  
  public interface INotificationsService {
    Guid ShowNotification(NotificationShowOptions notificationOptions);
    void HideNotification(Guid id);

    event Action<Guid> Closed; 
    event Action<Guid> Accepted; 
    event Action<Guid> Rejected; 
  }
}
