/*
 * Shows an expanding, fading, tilted ring at each click position. After injection it sizes the
 * LineRenderer, precomputes the angle step and tilt, subscribes to clicks, and builds one reusable
 * paused DOTween sequence. The sequence resets the radius and color and enables the renderer, then
 * grows the radius from min to max while fading alpha to zero, and finally hides the renderer.
 * Every change to Radius redraws the ring points.
 */
using DG.Tweening;
using Input;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(LineRenderer))]
public class ClickCircleView : MonoBehaviour
{
    #pragma warning disable CS0436
    /// <summary>
    /// Zenject factory for creating instances of this view.
    /// </summary>
    public class ClickCircleViewFactory : PlaceholderFactory<ClickCircleView> {
        
    }
    #pragma warning restore CS0436

    [SerializeField]
    private float _minRadius;
    [SerializeField]
    private float _maxRadius;
    [SerializeField]
    private float _expansionTime;
    [SerializeField]
    private float _tilt;
    [SerializeField]
    private int _pointsCount;
    [SerializeField]
    private AnimationCurve _expantionCurve;
    [SerializeField]
    private AnimationCurve _opacityRurve;
    
    private float _radius;
    private Vector3 _position;
    private LineRenderer _lineRenderer;
    
    private float _segmentSizeRad;
    private float _tiltRad;

    private Sequence _sequence;

    /// <summary>
    /// The setter redraws, so the radius tween reshapes the ring on every update.
    /// </summary>
    private float Radius
    {
        get => _radius;
        set
        {
            _radius = value;
            Redraw();
        }
    }

    [Inject]
    public void OnPostInject(InputHandlerComponent inputHandlerComponent)
    {
        _lineRenderer = GetComponent<LineRenderer>();
        
        var component = gameObject.GetComponent<LineRenderer>();
        component.positionCount = _pointsCount;


        // A full circle is split into _pointsCount - 1 steps because the first and last points
        // coincide to close the loop; for example, 9 points give a step of π/4.
        _segmentSizeRad = 2 * Mathf.PI / (_pointsCount - 1);
        _tiltRad = _tilt * Mathf.Deg2Rad;

        inputHandlerComponent.Clicked += InputHandlerComponentOnClicked;

        _sequence = DOTween.Sequence();
        // Disabling auto-kill keeps the sequence alive after it completes so it can be replayed on
        // every click, and pausing stops it from starting on creation.
        _sequence.SetAutoKill(false);
        _sequence.Pause();
        _sequence.AppendCallback(() =>
        {
            Radius = _minRadius;
            _lineRenderer.material.color = Color.white;
            _lineRenderer.enabled = true;
        });
        _sequence.Append(DOTween.To(() => Radius, x => Radius = x, _maxRadius, _expansionTime)
                                .SetEase(_expantionCurve));
        // Join runs the fade alongside the radius tween, and both last _expansionTime.
        _sequence.Join(_lineRenderer.material
                                    .DOColor(new Color(1f,1f,1f,0f), _expansionTime)
                                    .SetEase(_opacityRurve));
        // Runs after both tweens end and hides the ring.
        _sequence.AppendCallback(() =>
        {
            _lineRenderer.enabled = false;
        });
    }

    private void InputHandlerComponentOnClicked(Vector3 position)
    {
        this._position = position;
        // Rewind returns the sequence to its start, so a click during the animation restarts it
        // from the minimum radius.
        _sequence.Rewind();
        _sequence.Play();
    }

    private void Redraw()
    {
        for (int i = 1; i < _pointsCount - 1; i++)
        {
            // Scaling y by sin(tilt) flattens the circle into an ellipse; a tilt of 30° halves the
            // vertical radius. All points have z = 0.
            var point = new Vector3(
                                _position.x + Mathf.Cos(i * _segmentSizeRad) * Radius,
                                _position.y + Mathf.Sin(i * _segmentSizeRad) * Mathf.Sin(_tiltRad) * Radius);
            _lineRenderer.SetPosition(i,point);
        }

     
        // Index 0 and the last index both get the point one step around, the same as index 1, so
        // the line ends where it began and the ring is closed.
        Vector3 vector3 = new Vector3(
                                _position.x + Mathf.Cos(_segmentSizeRad) * Radius,
                                _position.y + Mathf.Sin(_segmentSizeRad) * Mathf.Sin(_tiltRad) * Radius);
        _lineRenderer.SetPosition(0, vector3);
        _lineRenderer.SetPosition(_pointsCount - 1, vector3);
    }
}
