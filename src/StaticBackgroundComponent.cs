/*
 * Fills the camera view with a two-pixel background whose bottom and top colors come from the
 * loaded location. The sprite is created once after injection, recolored on each LocationLoaded,
 * and rescaled on each ZoomChanged so it keeps covering the view.
 */
using Isometric;
using Services.Location;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(SpriteRenderer))]
public class StaticBackgroundComponent : MonoBehaviour
{
    [Inject] 
    private ViewingOptions _viewingOptions;

    [Inject] 
    private IsometricCameraComponent _camera;

    [Inject]
    private LocationService _locationService;

    private Transform _transform;

    private int _imageWidth;
    private int _imageHeight;
    private Texture2D _texture;

    [Inject]
    private void OnPostInject()
    {
        _transform = transform;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        // A 1x2 texture, clamped so edge sampling doesn't wrap around to the other row; pixel row
        // 0 holds the bottom color and row 1 the top.
        _texture = new Texture2D(1, 2){wrapMode = TextureWrapMode.Clamp};
        spriteRenderer.sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height),
            new Vector2(0.5f, 0.5f));
        _imageWidth = spriteRenderer.sprite.texture.width;
        _imageHeight = spriteRenderer.sprite.texture.height;
        _locationService.LocationLoaded += OnLocationLoaded;
        _camera.ZoomChanged += OnZoomChanged;
        OnZoomChanged(_camera);
    }

    private void OnLocationLoaded()
    {
        _texture.SetPixel(0, 0, _locationService.CurrentLocationMetaData.BackgroundColorBottom);
        _texture.SetPixel(0, 1, _locationService.CurrentLocationMetaData.BackgroundColorTop);
        _texture.Apply();
    }

    private void OnZoomChanged(IsometricCameraComponent camera)
    {
       // Scale is view size divided by sprite size in units. With PixelsPerUnit 100, a width of 1
       // pixel gives 0.01 units; orthographicSize 5 and aspect 1.6 give a 16-unit view, so the x
       // scale is 1600.
       float defWidthPixel = (float) _imageWidth / _viewingOptions.PixelsPerUnit;
       float defHeightPixel = (float) _imageHeight / _viewingOptions.PixelsPerUnit;
       _transform.localScale = new Vector3(_camera.Camera.orthographicSize * _camera.Camera.aspect * 2 / defWidthPixel, _camera.Camera.orthographicSize * 2 / defHeightPixel, 1);
    }
    
    private void Awake()
    {
        // _camera is null until injection, when there is nothing to size; OnDestroy uses the same
        // guard because no handlers were subscribed yet.
        if (null == _camera)
        {
            return;
        }

        OnZoomChanged(_camera);
    }

    private void OnDestroy()
    {
        if (null == _camera)
        {
            return;
        }

        _camera.ZoomChanged -= OnZoomChanged;
        _locationService.LocationLoaded -= OnLocationLoaded;
    }
}
