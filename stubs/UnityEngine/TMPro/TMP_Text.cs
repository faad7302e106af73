// Stand-in for TextMeshPro's TMP_Text: a label with colour and alpha.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }
    }
}
