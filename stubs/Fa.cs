/*
 * Stand-in for the Persian text fixer the game shows every text through: System.Collections.Fa.faConvert.
 * Written from the game's calls. Text with no Arabic-script letters comes back unchanged. Otherwise each letter
 * takes its joined presentation form (isolated, final, initial or medial: Arabic Presentation Forms-B, and
 * Forms-A for the Persian letters پ چ ژ ک گ ی; lam-alef becomes its ligature), then the characters of each line
 * are reversed so a left-to-right renderer shows them right; runs of Latin letters and digits keep
 * their order.
 */
using System.Collections.Generic;
using System.Text;

namespace System.Collections
{
    public static class Fa
    {
        // letter -> first of its forms (isolated, final, initial, medial) and how many forms it has (1, 2 or 4)
        private static readonly Dictionary<char, (int first, int count)> forms = BuildForms();
        // the alefs that join a lam into one ligature (U+FEF5, FEF7, FEF9, FEFB; each isolated then final)
        private const string LamAlef = "\u0622\u0623\u0625\u0627";

        private static Dictionary<char, (int, int)> BuildForms()
        {
            var map = new Dictionary<char, (int, int)>();
            // U+0621..U+063A and U+0641..U+064A follow each other in Forms-B from U+FE80.
            string counts = "12222424244444222244444444" + "4444444224";
            int code = 0xFE80;
            for (int i = 0; i < counts.Length; i++)
            {
                int n = counts[i] - '0';
                map[(char)(i < 26 ? 0x0621 + i : 0x0641 + i - 26)] = (code, n);
                code += n;
            }
            map['\u067E'] = (0xFB56, 4);
            map['\u0686'] = (0xFB7A, 4);
            map['\u0698'] = (0xFB8A, 2);
            map['\u06A9'] = (0xFB8E, 4);
            map['\u06AF'] = (0xFB92, 4);
            map['\u06CC'] = (0xFBFC, 4);
            return map;
        }

        private static bool IsArabic(char c)
        {
            return (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        private static bool IsMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        }

        private static bool JoinsNext(char c)
        {
            return c == '\u0640' || (forms.TryGetValue(c, out var f) && f.count == 4);
        }

        private static bool JoinsPrevious(char c)
        {
            return c == '\u0640' || (forms.TryGetValue(c, out var f) && f.count > 1);
        }

        public static string faConvert(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            bool any = false;
            foreach (char c in text) any |= IsArabic(c);
            if (!any) return text;

            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++) lines[i] = ConvertLine(lines[i]);
            return string.Join("\n", lines);
        }

        private static string ConvertLine(string line)
        {
            var shaped = new StringBuilder();
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (!forms.TryGetValue(c, out var f))
                {
                    shaped.Append(c);
                    continue;
                }
                int p = i - 1;
                while (p >= 0 && IsMark(line[p])) p--;
                int n = i + 1;
                while (n < line.Length && IsMark(line[n])) n++;
                bool prev = p >= 0 && JoinsNext(line[p]);
                char next = n < line.Length ? line[n] : '\0';

                if (c == '\u0644' && LamAlef.IndexOf(next) >= 0)
                {
                    int lig = 0xFEF5 + 2 * LamAlef.IndexOf(next);
                    shaped.Append((char)(lig + (prev ? 1 : 0)));
                    for (int k = i + 1; k < n; k++) shaped.Append(line[k]);
                    i = n;
                    continue;
                }

                bool nextJoins = f.count == 4 && JoinsPrevious(next);
                int form = prev && f.count > 1 ? (nextJoins ? 3 : 1) : (nextJoins ? 2 : 0);
                shaped.Append((char)(f.first + form));
            }

            char[] chars = shaped.ToString().ToCharArray();
            Array.Reverse(chars);
            for (int i = 0; i < chars.Length; i++)
            {
                if (!IsLeftToRight(chars[i])) continue;
                int end = i;
                for (int j = i; j < chars.Length && (char.IsDigit(chars[j]) || !IsArabic(chars[j])); j++)
                    if (IsLeftToRight(chars[j])) end = j;
                Array.Reverse(chars, i, end - i + 1);
                i = end;
            }
            return new string(chars);
        }

        private static bool IsLeftToRight(char c)
        {
            return char.IsDigit(c) || (char.IsLetter(c) && !IsArabic(c));
        }
    }
}
