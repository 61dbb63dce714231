/*
 * Holds a page count and an observed selected page index that starts at 0; assigning Count stores
 * the new value and then calls Reinit.
 */
using DG.Tweening;
using Ui.Utils.FutureHandlers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using Utils;

namespace Ui.Utils.PagingIndicator
{
    public class PagingIndiactor : MonoBehaviour 
    {

        [SerializeField] private int _count;

        public ObservedValue<int> SelectedItem = new ObservedValue<int>(0);

        public int Count
        {
            get { return _count; }
            
            set
            {
                _count = value;
                // Reinit runs on every assignment, including one that repeats the current count.
                Reinit();
            }
        }

        private void Reinit()
        {
            
        }
        
        public void OnPrevButtonPressed()
        {

        }

        public void OnNextButtonPressed()
        {

        }
        
    }
}
