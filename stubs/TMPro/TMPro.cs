// Stand-in for TextMeshPro's components (TMPro): texts, input fields and dropdowns as state,
// drawing nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public TMP_ColorGradient colorGradientPreset { get; set; }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        /// <summary>No font is measured: half the font size a character.</summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        /// <summary>The text component that shows what is typed.</summary>
        public TMP_Text textComponent;
        public string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                if (textComponent != null) textComponent.text = _text;
            }
        }
    }

    public class TMP_Dropdown : Selectable, UnityEngine.EventSystems.IPointerClickHandler
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private int _value;

        public List<string> Options { get; } = new List<string>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        // A tap picks the next option, as opening the list and touching the one below does.
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (IsInteractable() && Options.Count > 0) value = (value + 1) % Options.Count;
        }

        public void AddOptions(List<string> options) => Options.AddRange(options);
        public void ClearOptions() => Options.Clear();
    }
}
