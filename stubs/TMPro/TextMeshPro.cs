// Stands in for TextMesh Pro (TMPro): TMP_Text and TextMeshProUGUI keep their text; sizes are estimated.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Base of the TextMesh Pro labels.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex RichTextTag = new Regex("<[^>]*>");

        public virtual string text { get; set; } = "";

        public float fontSize { get; set; } = 36;

        /// <summary>
        /// Width the text needs: the longest line without rich-text tags, at half the font size per
        /// character.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                string plain = RichTextTag.Replace(text ?? "", "");
                int longest = plain.Split('\n').Max(line => line.Length);
                return longest * fontSize * 0.5f;
            }
        }
    }

    /// <summary>
    /// A TextMesh Pro label on a UI canvas.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
        /// <summary>
        /// Layout pass hook; preferredWidth is always up to date here.
        /// </summary>
        public void CalculateLayoutInputHorizontal()
        {
        }

        /// <summary>
        /// Layout pass hook; preferredWidth is always up to date here.
        /// </summary>
        public void CalculateLayoutInputVertical()
        {
        }
    }
}
