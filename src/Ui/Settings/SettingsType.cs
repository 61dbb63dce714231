
/*
 * Three settings categories, implicitly numbered 0 to 2 in declaration order.
 */
namespace Ui.Settings
{
    public enum SettingsType
    {
        General,
        Game,
        Notifications
    }
}
