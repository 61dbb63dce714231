/*
 * Plain holder of a maximum and current value shared between progress views.
 */
using UnityEngine;

namespace Ui.Mainscreen
{
    public class ProgressBarInfoView : MonoBehaviour
    {
        public int MaxValue;
        public int CurentValue;
    }
}
