namespace Ui.Item
{
    using DG.Tweening;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// One reward or price item: its picture and its amount (or range). ImageDestinationPoint is
    /// where a fly-in animation of this item starts.
    /// </summary>
    public class ItemView : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI _textMeshProText;
        [SerializeField] private Image _image;
        [SerializeField] private Image _bigImage;
        [SerializeField] private Transform _imageDestinationPoint;
        [SerializeField] private float _squashingDuration = 0.3f;

        public ItemViewModel ViewModel { get; private set; }

        public bool ShowBigImage { get; set; }

        public Vector3 ImageDestinationPoint
        {
            get { return _imageDestinationPoint.position; }
        }

        public void SetViewModel(ItemViewModel viewModel)
        {
            ViewModel = viewModel;
            Redraw();
        }

        public virtual void Redraw()
        {
            _textMeshProText.text = ViewModel.Range != null
                ? ViewModel.Range.Min + " - " + ViewModel.Range.Max
                : ViewModel.Count.ToString();
            if (ViewModel.SmallImage != null)
            {
                _image.sprite = ViewModel.SmallImage;
            }

            _bigImage.gameObject.SetActive(ShowBigImage && ViewModel.BigImageItemName != null);
        }

        /// <summary>
        /// Squashes the picture and lets it spring back, as the item flies off to its counter.
        /// </summary>
        public void PlaySquashingAnimation()
        {
            var imageTransform = _image.transform;
            DOTween.Sequence()
                .Append(imageTransform.DOScale(new Vector3(1.2f, 0.8f, 1f), _squashingDuration / 2f))
                .Append(imageTransform.DOScale(Vector3.one, _squashingDuration / 2f));
        }
    }
}
