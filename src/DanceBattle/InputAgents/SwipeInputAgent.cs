/*
 * Turns a gesture recognition result into one input signal carrying the gesture's id, with 0 as
 * the second argument.
 */
using DanceBattle.Signals;
using GestureRecognizer;
using UnityEngine;
using Zenject;

namespace DanceBattle.InputAgents
{
    public class SwipeInputAgent : MonoBehaviour
    {
        [Inject] private InputSignal _inputSignal;
    
        public void FireSignal(RecognitionResult recognitionResult)
        {
            string actionId;
            // A null result and a result without a gesture both send "unrecognized", so each call
            // fires one signal.
            if(recognitionResult == null || recognitionResult.gesture==null)
            {
                actionId = "unrecognized";
            }
            else
            {
                actionId = recognitionResult.gesture.id;
            }
        
            _inputSignal.Fire(actionId, 0);
        }
    }
}
