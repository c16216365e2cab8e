// Stand-in for TextMesh Pro: texts and dropdowns keep their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1, 1, 1);

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
    {
        /// <summary>
        /// The index of the selected option; -1 while a placeholder shows that none is selected.
        /// </summary>
        public int value { get; set; }
        public List<OptionData> options { get; } = new List<OptionData>();

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; }
        }
    }
}
