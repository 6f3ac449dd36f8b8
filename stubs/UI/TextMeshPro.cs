// Stands in for the TextMeshPro plug-in (TMPro): texts keep their string, colour and font material;
// nothing is rendered. The dropdown keeps its options and clamped value.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
        public Material fontSharedMaterial;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;
        internal bool _shown;

        /// Clamped to the options' indices; raises onValueChanged on a change.
        public int value
        {
            get => m_Value;
            set { int v = Math.Max(0, Math.Min(value, options.Count - 1)); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }

        /// Opens the option list (kept as a flag that Host.DescribeScreens shows).
        public void Show() => _shown = true;
    }
}
