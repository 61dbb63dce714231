/*
 * Character notificator for other players that adds nothing to its base class.
 */
namespace Ui.Notificators
{
    public class OthersPlayerCharacterNotificatorViewModel : ACharacterNotificatorViewModel
    {
    }
}
