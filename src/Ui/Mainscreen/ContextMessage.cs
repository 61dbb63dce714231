/*
 * Exposes a TextMeshPro text's content and alpha. Awake must run before either property is used.
 */
using TMPro;
using UnityEngine;

namespace Ui.Mainscreen
{
    public class ContextMessage : MonoBehaviour
    {
        private TextMeshProUGUI _text;

        public string Text { get { return _text.text;  } set { _text.text = value; } }
        public float Alpha { get { return _text.alpha; } set { _text.alpha = value; } }

        private void Awake()
        {
            _text = GetComponent<TextMeshProUGUI>();
        }
    }
}
