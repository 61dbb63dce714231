using DanceBattle.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// Fires the tap id on the input signal when a press is released with no drag begun between press
/// and release.
/// </summary>
public class TapInputAgent : MonoBehaviour, IBeginDragHandler, IPointerDownHandler,
    IPointerUpHandler
{
    [Inject] private InputSignal _inputSignal;
    [SerializeField] private string _tapId;
    /// <summary>
    /// Reset on every press and set when a drag begins, so each release is judged only by its own
    /// press.
    /// </summary>
    private bool _draged;

    public void OnBeginDrag(PointerEventData eventData)
    {
        _draged = true;
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        _draged = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_draged)
            _inputSignal.Fire(_tapId, 0);
    }
}
