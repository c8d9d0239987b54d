/*
 * Measures text and draws plain quads for it on the UI. Print only queues a request in a static
 * buffer. Flush, which must run after the frame's Print calls, turns each queued request into four
 * clip-space vertices per visible character and hands the whole batch to the DMUIContainer on the
 * UI camera in one PushText call. The buffer is emptied on each Flush that finds it non-empty,
 * even when no camera, container or screen size is available, so that frame's requests are then
 * dropped. Widths come from a fixed rule, not from font metrics: ASCII characters are half the
 * font size wide and others the full size.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace ZaldaDor.Framework.Misc
{
    // 文字辅助: 量取文字的显示尺寸; Print 缓存文字, Flush(每帧绘制结束时)把文字构造成网格交给界面容器
    public static class CFontHelp
    {
        private class PrintData
        {
            public string _Text;
            public Rect _Rect;
            public Color32 _Color;
            public int _FontSize;
            public FontStyle _Style;
            public enumFontAlignment _Align;
            public float _PivotY;       // 竖直对齐: 0顶 0.5居中 1底
        }

        /// <summary>
        /// Queued Print requests, held until the next Flush clears them.
        /// </summary>
        private static BetterList<PrintData> s_PrintBuffer = new BetterList<PrintData>();
        /// <summary>
        /// Matches a colour code only at the start of the string: six hex digits or a dash in
        /// brackets, such as "[ff2020]" or "[-]".
        /// </summary>
        private static readonly Regex s_ColorCode = new Regex(@"^\[([0-9a-fA-F]{6}|-)\]");

        // 标签文字的显示宽度(本地坐标)
        public static float GetDrawPixelWidth(UILabel label)
        {
            // Returns 0 when there is no label or font; otherwise it scales the font's printed
            // size by the label's own local x scale, so a parent's scale is not included.
            return (null == label || null == label.font) ? 0.0f
                : label.transform.localScale.x * label.font.CalculatePrintedSize(label.text, label.supportEncoding, UIFont.SymbolStyle.None).x;
        }

        public static float GetDrawPixelHeight(UILabel label)
        {
            return (null == label || null == label.font) ? 0.0f
                : label.transform.localScale.y * label.font.CalculatePrintedSize(label.text, label.supportEncoding, UIFont.SymbolStyle.None).y;
        }

        // 以像素计的文字尺寸: 半角字符半个字号宽, 每行一个字号高; bEncoding: 颜色码不占位
        public static Vector2 GetDrawPixelSize(string text, int fontSize, bool bEncoding)
        {
            // width keeps the widest line so far and lineWidth the current one; e.g. "ab中" at size
            // 20 gives 10 + 10 + 20 = 40, and "ab\n中" gives max(20, 20) = 20 wide and 2 * 20 = 40
            // high.
            float width = 0.0f, lineWidth = 0.0f;
            int lines = 1;
            text = text ?? string.Empty;
            for (int i = 0; i < text.Length; ++i)
            {
                // With bEncoding the regex is tried at every index, so a code in mid-text is
                // skipped too; the loop's ++i then moves past its closing bracket.
                Match code = bEncoding ? s_ColorCode.Match(text.Substring(i)) : Match.Empty;
                if (code.Success)
                {
                    i += code.Length - 1;
                    continue;
                }
                if ('\n' == text[i])
                {
                    ++lines;
                    lineWidth = 0.0f;
                    continue;
                }
                lineWidth += CharWidth(text[i], fontSize);
                width = Mathf.Max(width, lineWidth);
            }
            // Empty or null text still counts as one line, giving (0, fontSize).
            return new Vector2(width, lines * fontSize);
        }

        // rect: 屏幕坐标(左上为原点)
        public static void Print(string text, Rect rect, Color32 color, int fontSize, FontStyle style, enumFontAlignment align, float fPivotY)
        {
            // Empty text or a non-positive size is never queued.
            if (string.IsNullOrEmpty(text) || 0 >= fontSize)
            {
                return;
            }

            PrintData data = new PrintData();
            data._Text = text;
            data._Rect = rect;
            data._Color = color;
            data._FontSize = fontSize;
            data._Style = style;
            data._Align = align;
            data._PivotY = fPivotY;
            s_PrintBuffer.Add(data);
        }

        public static void Flush()
        {
            if (0 == s_PrintBuffer.size)
            {
                return;
            }

            UnityEngine.Camera cam = CRoot.GetInstance().GetCamera().GetUICamera();
            DMUIContainer uiRoot = (null != cam ? cam.GetComponent<DMUIContainer>() : null);
            // Zero screen sizes are excluded here because BuildQuads divides by them.
            if (null != uiRoot && 0 < Screen.width && 0 < Screen.height)
            {
                BetterList<Vector3> vertices = new BetterList<Vector3>();
                BetterList<Vector2> uvs = new BetterList<Vector2>();
                BetterList<Color32> colors = new BetterList<Color32>();
                BetterList<int> indices = new BetterList<int>();
                for (int i = 0; i < s_PrintBuffer.size; ++i)
                {
                    BuildQuads(s_PrintBuffer[i], vertices, uvs, colors, indices);
                }
                uiRoot.PushText(null, vertices, uvs, colors, indices);
            }

            s_PrintBuffer.Clear();
        }

        private static float CharWidth(char c, int fontSize)
        {
            // Any char below 128 is half width; every other char, CJK included, is full width.
            return (128 > c) ? 0.5f * fontSize : fontSize;
        }

        // 每个字符一个四边形, 转为裁剪空间坐标
        private static void BuildQuads(PrintData data, BetterList<Vector3> vertices, BetterList<Vector2> uvs, BetterList<Color32> colors, BetterList<int> indices)
        {
            // Newlines become spaces, so a request is laid out on one line; the width is measured
            // without colour-code skipping, which matches the loop below placing every character.
            string text = data._Text.Replace('\n', ' ');
            // Bold widens each advance and the total width by 10%.
            float boldScale = (FontStyle.Bold == data._Style || FontStyle.BoldAndItalic == data._Style) ? 1.1f : 1.0f;
            float width = GetDrawPixelSize(text, data._FontSize, false).x * boldScale;

            float x = data._Rect.x;
            if (enumFontAlignment.enumFontAlignment_Center == data._Align)
            {
                // Centring offsets by half the spare width; text wider than the rect gets a
                // negative offset and overhangs both sides.
                x += 0.5f * (data._Rect.width - width);
            }
            else if (enumFontAlignment.enumFontAlignment_Right == data._Align)
            {
                x += data._Rect.width - width;
            }
            // The pivot places the single line inside the rect: e.g. height 40, size 20 and pivot
            // 0.5 give y + 10.
            float y = data._Rect.y + data._PivotY * (data._Rect.height - data._FontSize);

            // Screen pixels map to clip space as x * 2 / width - 1 and 1 - y * 2 / height. On a
            // 960-pixel-wide screen, x = 0 becomes -1 and x = 960 becomes 1, and y is flipped to
            // point up.
            float xRate = 2.0f / Screen.width;
            float yRate = 2.0f / Screen.height;
            for (int i = 0; i < text.Length; ++i)
            {
                float w = CharWidth(text[i], data._FontSize) * boldScale;
                // Spaces advance x but emit no quad.
                if (' ' != text[i])
                {
                    int start = vertices.size;
                    // Corners go top-left, top-right, bottom-right, bottom-left at depth 0.5; the
                    // indices below split them into triangles (0,1,2) and (0,2,3) relative to
                    // start.
                    vertices.Add(new Vector3(x * xRate - 1.0f, 1.0f - y * yRate, 0.5f));
                    vertices.Add(new Vector3((x + w) * xRate - 1.0f, 1.0f - y * yRate, 0.5f));
                    vertices.Add(new Vector3((x + w) * xRate - 1.0f, 1.0f - (y + data._FontSize) * yRate, 0.5f));
                    vertices.Add(new Vector3(x * xRate - 1.0f, 1.0f - (y + data._FontSize) * yRate, 0.5f));
                    for (int n = 0; n < 4; ++n)
                    {
                        // Every vertex gets a zero UV and the request's colour.
                        uvs.Add(Vector2.zero);
                        colors.Add(data._Color);
                    }
                    indices.Add(start); indices.Add(start + 1); indices.Add(start + 2);
                    indices.Add(start); indices.Add(start + 2); indices.Add(start + 3);
                }
                x += w;
            }
        }
    }
}
