// Stand-in for TextMeshPro: TMP_Text, TextMeshProUGUI and TextMeshPro as holders of their text and style; no glyphs are laid out, sizes come from a fixed per-character estimate.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex RichTextTag = new Regex("<[^<>]*>");
        private static readonly Regex FormatItem = new Regex(@"\{(\d)(?::(\d+))?\}");

        [SerializeField] protected string m_text = string.Empty;

        private TMP_TextInfo m_TextInfo;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public float fontSize { get; set; } = 36f;
        public bool richText { get; set; } = true;

        /// <summary>The text with rich-text tags removed (when richText is on).</summary>
        public string GetParsedText() => richText ? RichTextTag.Replace(m_text, string.Empty) : m_text;

        // Sizes are a plain estimate: half the font size per character, one font size per line.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in GetParsedText().Split('\n'))
                {
                    widest = Mathf.Max(widest, line.Length * fontSize * 0.5f);
                }
                return widest;
            }
        }

        public float preferredHeight => GetParsedText().Split('\n').Length * fontSize;

        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);

        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(preferredWidth, preferredHeight, 0f));

        /// <summary>Fills {0}, {1}, {2} with the arguments; {n:d} gives d decimals, else integers print whole.</summary>
        public void SetText(string sourceText, float arg0, float arg1, float arg2)
        {
            float[] args = { arg0, arg1, arg2 };
            text = FormatItem.Replace(sourceText ?? string.Empty, match =>
            {
                int index = match.Groups[1].Value[0] - '0';
                if (index > 2)
                {
                    return match.Value;
                }
                float value = args[index];
                if (match.Groups[2].Success)
                {
                    return value.ToString("F" + match.Groups[2].Value, CultureInfo.InvariantCulture);
                }
                return value.ToString(CultureInfo.InvariantCulture);
            });
        }

        // Nothing is meshed here.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public virtual void UpdateMeshPadding() { }
        public virtual void ClearMesh() { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    [System.Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;
    }
}
