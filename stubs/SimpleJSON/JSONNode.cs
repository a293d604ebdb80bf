/*
 * Stand-in for the SimpleJSON library the game uses: JSONNode (parse, indexers, Value, AsInt/AsDouble/AsFloat,
 * AsArray, Count, compact ToString, string conversions and comparisons), JSONObject, JSONArray, JSONValue (string,
 * number, bool or null) and the node a missing key or index gives. Written from the game's calls.
 * A missing key reads as a node equal to null with an empty Value and 0 numbers; assigning to it
 * (node["k"].AsInt = 1, node["k"].Value = "x", node["a"]["b"] = x) adds it, and any missing parents, to the tree.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return new JSONMissing(this, key, -1); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONMissing(this, null, index); } set { } }
        public virtual string Value { get { return string.Empty; } set { } }
        public virtual int Count { get { return 0; } }
        public JSONArray AsArray { get { return Resolved as JSONArray; } }
        internal virtual JSONNode Resolved { get { return this; } }
        internal virtual bool IsNull { get { return false; } }

        public double AsDouble
        {
            get
            {
                var v = Resolved as JSONValue;
                if (!(v is null) && v.Kind == JSONValue.Bool) return v.Value == "true" ? 1 : 0;
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
            set { SetNumber(value); }
        }
        public int AsInt { get { return (int)AsDouble; } set { SetNumber(value); } }
        public float AsFloat { get { return (float)AsDouble; } set { SetNumber(value); } }
        internal virtual void SetNumber(double d) { }

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return new JSONMissing(null, null, -1);
            int pos = 0;
            JSONNode node = JSONParser.ReadValue(aJSON, ref pos);
            JSONParser.SkipSpace(aJSON, ref pos);
            if (pos != aJSON.Length) throw new System.FormatException("JSON: unexpected text at " + pos);
            return node;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
        internal abstract void Write(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new JSONValue(JSONValue.Null, "") : new JSONValue(JSONValue.String, s);
        }
        public static implicit operator string(JSONNode d)
        {
            if (d is null || d.IsNull) return null;
            // An object or array converts to its JSON text here; SimpleJSON gives its Value, which
            // is empty for them.
            return d.Resolved is JSONValue ? d.Value : d.ToString();
        }

        // A missing key or a JSON null equals null; against a string the node's Value is compared.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a.IsNull;
            if (b == null) return aNull;
            var bn = b as JSONNode;
            if (!(bn is null))
            {
                if (aNull || bn.IsNull) return aNull && bn.IsNull;
                if (a.Resolved is JSONValue && bn.Resolved is JSONValue) return a.Value == bn.Value;
                return ReferenceEquals(a.Resolved, bn.Resolved);
            }
            // A bool or number node equals its text as a string here and never equals a C# bool or
            // number; in SimpleJSON it is the other way round.
            return !aNull && b is string && a.Value == (string)b;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class JSONObject : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { JSONNode n; return items.TryGetValue(key, out n) ? n : new JSONMissing(this, key, -1); }
            set { items[key] = Stored(value); }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items.GetAt(index).Value : new JSONMissing(this, null, index); }
            set { if (index >= 0 && index < items.Count) items.SetAt(index, Stored(value)); }
        }
        public override int Count { get { return items.Count; } }
        public void Add(string aKey, JSONNode aItem) { this[aKey] = aItem; }

        internal static JSONNode Stored(JSONNode value)
        {
            return value is null || value.IsNull ? new JSONValue(JSONValue.Null, "") : value.Resolved;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var pair in items)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : new JSONMissing(this, null, index); }
            set
            {
                if (index >= 0 && index < items.Count) items[index] = JSONObject.Stored(value);
                else items.Add(JSONObject.Stored(value));
            }
        }
        public override int Count { get { return items.Count; } }
        public void Add(JSONNode aItem) { items.Add(JSONObject.Stored(aItem)); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>A string, number, bool or null. Its text is kept as read; the kind may change on assignment.</summary>
    public class JSONValue : JSONNode
    {
        internal const int String = 0, Number = 1, Bool = 2, Null = 3;
        internal int Kind;
        private string text;

        internal JSONValue(int kind, string text) { Kind = kind; this.text = text; }

        internal override bool IsNull { get { return Kind == Null; } }

        public override string Value
        {
            get { return text; }
            set
            {
                double d;
                if (Kind == Number && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && double.IsFinite(d))
                    text = d.ToString("R", CultureInfo.InvariantCulture);
                else
                {
                    // Text set on a bool or null node, or non-number text on a number node, turns
                    // it into a string here; SimpleJSON's nodes of those kinds keep their kind and
                    // ignore text they cannot read.
                    Kind = value == null ? Null : String;
                    text = value ?? "";
                }
            }
        }

        internal override void SetNumber(double d)
        {
            // A string node becomes a number here; in SimpleJSON a number assigned to a string
            // node is stored as its text and the node stays a string.
            Kind = Number;
            text = d.ToString("R", CultureInfo.InvariantCulture);
        }

        internal override void Write(StringBuilder sb)
        {
            if (Kind == String) WriteString(sb, text);
            else sb.Append(Kind == Null ? "null" : text);
        }
    }

    /// <summary>What a missing key or index reads as. Assigning through it puts a node at that place in its parent.</summary>
    internal class JSONMissing : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private readonly int index;
        private JSONNode made;

        internal JSONMissing(JSONNode parent, string key, int index)
        {
            this.parent = parent;
            this.key = key;
            this.index = index;
        }

        private JSONNode Make(JSONNode node)
        {
            if (!(made is null)) return made;
            made = node;
            if (parent is null) return made;
            if (key != null) parent[key] = node;
            else parent[index] = node;
            return made;
        }

        internal override JSONNode Resolved { get { return made is null ? this : made; } }
        internal override bool IsNull { get { return made is null || made.IsNull; } }
        public override int Count { get { return made is null ? 0 : made.Count; } }

        public override JSONNode this[string key]
        {
            get { return made is null ? base[key] : made[key]; }
            set { Make(new JSONObject())[key] = value; }
        }
        public override JSONNode this[int index]
        {
            get { return made is null ? base[index] : made[index]; }
            set { Make(new JSONArray())[index] = value; }
        }
        public override string Value
        {
            get { return made is null ? string.Empty : made.Value; }
            set { Make(new JSONValue(JSONValue.String, "")).Value = value; }
        }
        internal override void SetNumber(double d) { Make(new JSONValue(JSONValue.Number, "0")).SetNumber(d); }

        internal override void Write(StringBuilder sb)
        {
            if (made is null) sb.Append("null");
            else made.Write(sb);
        }
    }

    internal static class JSONParser
    {
        internal static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        internal static JSONNode ReadValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw new System.FormatException("JSON: unexpected end");
            char c = s[pos];
            if (c == '{')
            {
                var obj = new JSONObject();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ReadString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj[key] = ReadValue(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
                while (true)
                {
                    arr.Add(ReadValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONValue(JSONValue.String, ReadString(s, ref pos));
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.')) pos++;
            string word = s.Substring(start, pos - start);
            if (word == "true" || word == "false") return new JSONValue(JSONValue.Bool, word);
            if (word == "null") return new JSONValue(JSONValue.Null, "");
            double d;
            if (word.Length > 0 && (word[0] == '-' || char.IsDigit(word[0])) &&
                double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && double.IsFinite(d))
                return new JSONValue(JSONValue.Number, word);
            // An unquoted word that is not exactly true, false, null or a number throws here;
            // SimpleJSON reads such a word as a string and takes True or NULL in any letter case.
            throw new System.FormatException("JSON: unexpected '" + c + "' at " + start);
        }

        private static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c) throw new System.FormatException("JSON: expected '" + c + "' at " + pos);
            pos++;
        }

        private static string ReadString(string s, ref int pos)
        {
            Expect(s, ref pos, '"');
            var sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length) throw new System.FormatException("JSON: unterminated string");
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) throw new System.FormatException("JSON: unterminated string");
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length) throw new System.FormatException("JSON: bad \\u escape");
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
        }
    }
}
