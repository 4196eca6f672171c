// Stand-in for TextMeshPro (TMPro): text components, link parsing and a simple monospace link hit test.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        /// <summary>Index of the link's first character in the visible text (tags stripped).</summary>
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private string _id;

        internal TMP_LinkInfo(string id, int first)
        {
            _id = id;
            linkTextfirstCharacterIndex = first;
            linkTextLength = 0;
        }

        internal void Close(string visible)
        {
            linkTextLength = visible.Length - linkTextfirstCharacterIndex;
        }

        public string GetLinkID() { return _id ?? string.Empty; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;

        /// <summary>The text with all rich-text tags removed.</summary>
        internal string visibleText = string.Empty;
    }

    public class TMP_Text : MaskableGraphic
    {
        private string _text = string.Empty;
        [NonSerialized]
        private TMP_TextInfo _textInfo;

        /// <summary>Setting the text re-parses its links.</summary>
        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; _textInfo = null; }
        }

        public TMP_TextInfo textInfo
        {
            get { return _textInfo ?? (_textInfo = Parse(_text)); }
        }

        /// <summary>Strips every `&lt;…&gt;` tag and records `&lt;link=id&gt;` / `&lt;link="id"&gt;` … `&lt;/link&gt;` spans.</summary>
        private static TMP_TextInfo Parse(string text)
        {
            var visible = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            bool open = false;
            int i = 0;
            while (i < text.Length)
            {
                int end = text[i] == '<' ? TagEnd(text, i) : -1;
                if (end < 0)
                {
                    visible.Append(text[i++]);
                    continue;
                }
                string tag = text.Substring(i + 1, end - i - 1).Trim();
                i = end + 1;
                if (tag.StartsWith("link", StringComparison.OrdinalIgnoreCase) && tag.Substring(4).TrimStart().StartsWith("="))
                {
                    if (open) CloseLast(links, visible);
                    links.Add(new TMP_LinkInfo(ParseId(tag.Substring(tag.IndexOf('=') + 1)), visible.Length));
                    open = true;
                }
                else if (open && tag.Equals("/link", StringComparison.OrdinalIgnoreCase))
                {
                    CloseLast(links, visible);
                    open = false;
                }
            }
            if (open) CloseLast(links, visible);
            return new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count, visibleText = visible.ToString() };
        }

        /// <summary>Index of the '&gt;' closing a tag at start (quotes skipped), or -1 when it is plain text.</summary>
        private static int TagEnd(string text, int start)
        {
            if (start + 1 >= text.Length || char.IsWhiteSpace(text[start + 1]) || text[start + 1] == '>') return -1;
            bool quoted = false;
            for (int j = start + 1; j < text.Length; j++)
            {
                if (text[j] == '"') quoted = !quoted;
                else if (text[j] == '>' && !quoted) return j;
                else if (text[j] == '<' && !quoted) return -1;
            }
            return -1;
        }

        private static string ParseId(string value)
        {
            value = value.Trim();
            if (value.Length > 0 && (value[0] == '"' || value[0] == '\''))
            {
                int close = value.IndexOf(value[0], 1);
                return close > 0 ? value.Substring(1, close - 1) : value.Substring(1);
            }
            return value;
        }

        private static void CloseLast(List<TMP_LinkInfo> links, StringBuilder visible)
        {
            TMP_LinkInfo link = links[links.Count - 1];
            link.Close(visible.ToString());
            links[links.Count - 1] = link;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>3D text. Unlike Unity's it derives from the UI Graphic, which is harmless here.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        private const float CharWidth = 10f;
        private const float LineHeight = 20f;

        /// <summary>
        /// Index into text.textInfo.linkInfo of the link under position, or -1. The camera is ignored:
        /// position is taken as world x,y. Layout: the visible text (tags stripped) in cells 10 wide and
        /// 20 tall; the first line's top-left corner is (position.x + rect.x, position.y + rect.y +
        /// rect.height) of the RectTransform (the transform position with no RectTransform). Lines break
        /// at '\n' and wrap before a character that would pass rect.width (no wrapping when it is 0).
        /// Character k on line l at column c covers x in [left + 10c, left + 10c + 10), y in
        /// (top - 20l - 20, top - 20l].
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null) return -1;
            TMP_TextInfo info = text.textInfo;
            RectTransform rt = text.GetComponent<RectTransform>();
            Vector3 origin = text.transform.position;
            Rect rect = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            float dx = position.x - (origin.x + rect.x);
            float dy = origin.y + rect.y + rect.height - position.y;
            if (dx < 0f || dy < 0f) return -1;
            int hitCol = (int)Math.Floor(dx / CharWidth), hitLine = (int)Math.Floor(dy / LineHeight);
            int line = 0, col = 0;
            string visible = info.visibleText;
            for (int k = 0; k < visible.Length; k++)
            {
                if (visible[k] == '\n')
                {
                    line++;
                    col = 0;
                    continue;
                }
                if (rect.width > 0f && col > 0 && (col + 1) * CharWidth > rect.width)
                {
                    line++;
                    col = 0;
                }
                if (line > hitLine) break;
                if (line == hitLine && col == hitCol)
                {
                    for (int l = 0; l < info.linkCount; l++)
                    {
                        TMP_LinkInfo link = info.linkInfo[l];
                        if (k >= link.linkTextfirstCharacterIndex && k < link.linkTextfirstCharacterIndex + link.linkTextLength) return l;
                    }
                    return -1;
                }
                col++;
            }
            return -1;
        }
    }
}
