/*
 * Every frame, in edit mode too, sets the fill rect's width between _minimumFillWidth and this
 * rect's width according to Value.
 */
using UnityEngine;

namespace Ui.Utils
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    class ProgressBar : MonoBehaviour
    {
        [Range(0f,1f)]
        public float Value;

        [SerializeField] private RectTransform _fill;
        [SerializeField] private uint _minimumFillWidth;

        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            // For a 200-wide bar with minimum 20 and Value 0.5, the width is 20 + 0.5 * 180 = 110;
            // the height delta stays 0.
            float width = _minimumFillWidth + Value*(_rectTransform.rect.width - _minimumFillWidth);

            _fill.sizeDelta = new Vector2(width, 0);
        }
    }
}
