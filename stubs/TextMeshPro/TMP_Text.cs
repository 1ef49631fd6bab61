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

        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public Material fontMaterial { get; set; }
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public FontWeight fontWeight { get; set; } = FontWeight.Regular;
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;
        public VerticalAlignmentOptions verticalAlignment { get; set; } = VerticalAlignmentOptions.Top;
        public bool enableWordWrapping { get; set; } = true;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;
        public bool richText { get; set; } = true;
        public bool isRightToLeftText { get; set; }
        public bool enableVertexGradient { get; set; }
        public VertexGradient colorGradient { get; set; }
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float lineSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public Vector4 margin { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleWords { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public int firstVisibleCharacter { get; set; }
        public int pageToDisplay { get; set; } = 1;
        public bool havePropertiesChanged { get; set; }
        public bool autoSizeTextContainer { get; set; }

        /// <summary>The alpha of color, as TextMeshPro keeps it.</summary>
        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>The text with rich-text tags removed (when richText is on).</summary>
        public string GetParsedText() => richText ? RichTextTag.Replace(m_text, string.Empty) : m_text;

        public TMP_TextInfo textInfo
        {
            get
            {
                m_TextInfo ??= new TMP_TextInfo();
                m_TextInfo.characterCount = GetParsedText().Length;
                return m_TextInfo;
            }
        }

        public int characterCount => GetParsedText().Length;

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

        public Vector2 GetPreferredValues(string value)
        {
            string previous = m_text;
            m_text = value ?? string.Empty;
            Vector2 size = GetPreferredValues();
            m_text = previous;
            return size;
        }

        public float renderedWidth => preferredWidth;
        public float renderedHeight => preferredHeight;

        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(preferredWidth, preferredHeight, 0f));
        public Bounds textBounds => bounds;

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public void SetText(System.Text.StringBuilder sourceText) => text = sourceText.ToString();

        public void SetText(string sourceText, float arg0) => SetText(sourceText, arg0, 0f, 0f);

        public void SetText(string sourceText, float arg0, float arg1) => SetText(sourceText, arg0, arg1, 0f);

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

        public void SetCharArray(char[] sourceText) => text = new string(sourceText);

        // Nothing is meshed here.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public virtual void UpdateMeshPadding() { }
        public virtual void ClearMesh() { }
        public void UpdateVertexData() { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public int materialCount;
    }

    public class TMP_FontAsset : ScriptableObject
    {
        public float atlasPadding { get; set; }
    }

    [System.Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft = topRight = bottomLeft = bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }
}
