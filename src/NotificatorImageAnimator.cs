/*
 * Loops a RectTransform with DOTween between a configured anchored target and its starting
 * anchored position. Each leg takes _time seconds on the configured curve, and the sequence is
 * killed on destroy.
 */
using DG.Tweening;
using UnityEngine;

public class NotificatorImageAnimator : MonoBehaviour
{
    [SerializeField] private Vector3 _targetPostitoion;
    [SerializeField] private AnimationCurve _curve;
    [SerializeField] private float _time;
    [SerializeField] private RectTransform _rectTransform;
    private Sequence _sequence;
	void Start ()
	{
	    _sequence = DOTween.Sequence();
		_sequence.Append( _rectTransform.DOAnchorPos( _targetPostitoion, _time ).SetEase( _curve ) );
		_sequence.Append( _rectTransform.DOAnchorPos( _rectTransform.anchoredPosition, _time ).SetEase( _curve ) );
        // A loop count of -1 repeats forever.
        _sequence.SetLoops( -1 );
	}

    void OnDestroy()
    {
        _sequence.Kill();
    }
}
