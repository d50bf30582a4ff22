// Stand-in for TextMesh Pro (TMPro): a text component whose links come from <link="id">..</link>
// (or <link=id>) tags in its text, and the link hit test. Layout of the stand-in: the visible
// characters (tags removed) sit on one line of fixed-width cells, TMP_TextUtilities.CellWidth wide,
// starting at the x of the text's transform position; the line is TMP_TextUtilities.LineHeight high,
// centred on the transform's y. Positions are screen positions (a screen-space overlay canvas).
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string linkId;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID()
        {
            return linkId;
        }
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        /// <summary>Finds the links of a rich text; character indices count visible characters.</summary>
        internal static TMP_TextInfo Parse(string text)
        {
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            int visible = 0;
            int openStart = -1;
            string openId = null;
            int i = 0;
            while (i < text.Length)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i) : -1;
                if (close < 0)
                {
                    visible++;
                    i++;
                    continue;
                }
                string tag = text.Substring(i + 1, close - i - 1).Trim();
                if (tag.StartsWith("link="))
                {
                    openId = tag.Substring(5).Trim().Trim('"', '\'');
                    openStart = visible;
                }
                else if (tag == "/link" && openId != null)
                {
                    links.Add(new TMP_LinkInfo
                    {
                        linkId = openId,
                        linkTextfirstCharacterIndex = openStart,
                        linkTextLength = visible - openStart
                    });
                    openId = null;
                }
                i = close + 1;
            }
            return new TMP_TextInfo { linkCount = links.Count, linkInfo = links.ToArray() };
        }
    }

    public class TMP_Text : MonoBehaviour
    {
        [SerializeField]
        private string m_text = "";

        private string parsedText;
        private TMP_TextInfo parsedInfo;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        /// <summary>Recomputed from the text whenever the text has changed.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (parsedInfo == null || parsedText != m_text)
                {
                    parsedText = m_text ?? "";
                    parsedInfo = TMP_TextInfo.Parse(parsedText);
                }
                return parsedInfo;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        public const float CellWidth = 10f;
        public const float LineHeight = 20f;

        /// <summary>
        /// Index in textInfo.linkInfo of the link under the position, or -1. The camera is not used
        /// (screen-space overlay).
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            Vector3 origin = text.transform.position;
            float x = position.x - origin.x;
            float y = position.y - origin.y;
            if (x < 0f || y < -LineHeight / 2f || y > LineHeight / 2f)
            {
                return -1;
            }
            int cell = (int)(x / CellWidth);
            TMP_TextInfo info = text.textInfo;
            for (int i = 0; i < info.linkCount; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (cell >= link.linkTextfirstCharacterIndex && cell < link.linkTextfirstCharacterIndex + link.linkTextLength)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
