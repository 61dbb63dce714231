/*
 * Concrete notificator view model that adds nothing to the shared base behavior.
 */
namespace Ui.CharacterNotificators
{
    public class DummyCharacterNotificatorViewModel: Ui.Notificators.ACharacterNotificatorViewModel
    {
    }
}
