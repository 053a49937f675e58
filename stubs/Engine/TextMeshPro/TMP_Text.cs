// Stand-in for TextMeshPro: TMP_Text and TextMeshProUGUI, which hold their text and style; nothing is laid out or drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64,
        Superscript = 128,
        Subscript = 256,
        Highlight = 512
    }

    // Not abstract here, so that the scene-load rule can give a field of this type the text
    // component the scene held.
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => m_fontStyle = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
