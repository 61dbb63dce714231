/*
 * Shows the shop counter badge only for positive counts; its text is written even when the badge
 * stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Mainscreen
{
    public class ShopButtonView : MonoBehaviour
    {
        [SerializeField] private GameObject _shopCounter;
        [SerializeField] private Text _shopCounterText;

        public void SetNotificationsCount(int notificationsCount)
        {
            _shopCounter.SetActive(notificationsCount > 0);
            _shopCounterText.text = notificationsCount.ToString();
        }
    }
}
