/*
 * Concrete notificator view model with an empty constructor that adds nothing beyond the base
 * class.
 */
using Map.Objects.Characters;
using Services.Notifications;
using UnityEngine;

namespace Ui.Notificators
{
    public class MyPlayerCharacterNotificatorViewModel : ACharacterNotificatorViewModel
    {
        public MyPlayerCharacterNotificatorViewModel()
        {
            
        }
    }
}
