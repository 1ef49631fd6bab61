// Stand-in for TextMeshPro: TMP_Text, TextMeshProUGUI and TextMeshPro as holders of their text and style; no glyphs are laid out, sizes come from a fixed per-character estimate.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {

        [SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;

        // Nothing is meshed here.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
        public virtual void UpdateMeshPadding() { }
        public virtual void ClearMesh() { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
