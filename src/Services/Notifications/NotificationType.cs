/*
 * Notification kinds, valued by declaration order from Basic 0 to Yes 3.
 */
namespace Services.Notifications
{
  public enum NotificationType
  {
    Basic,
    YesNo,
    No,
    Yes
  }
}
