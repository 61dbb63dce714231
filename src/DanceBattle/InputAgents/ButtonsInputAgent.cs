/*
 * Forwards a UI button's action id to the input signal, with 0 as the second argument.
 */
using DanceBattle.Signals;
using UnityEngine;
using Zenject;

namespace DanceBattle.InputAgents
{
   public class ButtonsInputAgent : MonoBehaviour {
       [Inject] private InputSignal _inputSignal;

       public void FireSignal(string id) {
           _inputSignal.Fire(id, 0);
       }
   }
}
