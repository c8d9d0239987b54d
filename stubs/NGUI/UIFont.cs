// Stand-in for NGUI's UIFont: measures text as a plain width per character (1 for wide characters, half for
// ASCII) in units of the label's scale, one unit per line; colour codes ([rrggbb], [-]) take no room when
// encoding is on. Nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle { None }

    static readonly Regex s_Code = new Regex(@"\G\[([0-9a-fA-F]{6}|-)\]");

    // Width of the character at i (0 for a colour code); n gets how many characters it spans.
    static float Step(string s, int i, bool encoding, out int n)
    {
        Match m = encoding ? s_Code.Match(s, i) : Match.Empty;
        n = m.Success ? m.Length : 1;
        return m.Success ? 0f : (s[i] < 128 ? 0.5f : 1f);
    }

    // Size of the text: widest line by number of lines.
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbols)
    {
        text = text ?? "";
        float w = 0f, lw = 0f;
        int lines = 1;
        for (int i = 0, n; i < text.Length; i += n)
        {
            if (text[i] == '\n') { ++lines; lw = 0f; n = 1; continue; }
            lw += Step(text, i, encoding, out n);
            w = Mathf.Max(w, lw);
        }
        return new Vector2(w, lines);
    }

    // The longest start of the text (up to a line break) that fits in maxWidth at the given scale; usedWidth
    // gets its width.
    public string CalculateEndOfLineThatFits(string text, float maxWidth, float scale, bool encoding, SymbolStyle symbols, ref float usedWidth)
    {
        text = text ?? "";
        float w = 0f;
        int end = 0;
        for (int n; end < text.Length && text[end] != '\n'; end += n)
        {
            float cw = Step(text, end, encoding, out n) * scale;
            if (w + cw > maxWidth) break;
            w += cw;
        }
        usedWidth = w;
        return text.Substring(0, end);
    }
}
