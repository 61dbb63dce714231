/*
 * Turns pointer clicks into single and double taps. Each first click fires SingleTap and records
 * its time, and a second click fires DoubleTap. Update drops the pending first tap once more than
 * TimeInterval seconds have passed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Scripts.Ui
{
  public class DoubleTapEventTrigger : MonoBehaviour, IPointerClickHandler
  {
    public UnityEvent SingleTap = new UnityEvent();
    public UnityEvent DoubleTap = new UnityEvent();
    private bool _firstTapHappened;
    private float _firstTapTime;
    public float TimeInterval = 0.5f;

    private void Update()
    {
      if (!this._firstTapHappened || Time.time - this._firstTapTime <= this.TimeInterval)
        return;
      this._firstTapHappened = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      // A double tap has already fired SingleTap on its first click, so listeners see both events.
      if (this._firstTapHappened)
      {
        this.DoubleTap.Invoke();
        this._firstTapHappened = false;
      }
      else
      {
        this.SingleTap.Invoke();
        this._firstTapTime = Time.time;
        this._firstTapHappened = true;
      }
    }
  }
}
