// A small working replacement for SimpleJSON, the JSON library the game uses, which no registry
// here serves; written from its callers: objects of numbers and strings, parsed and written back.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int at = 0;
            return JSONNode.Read(text, ref at);
        }
    }

    public class JSONNode
    {
        Dictionary<string, JSONNode> children;
        string value;
        bool quoted;
        // A missing key: it joins its parent once a value is set on it.
        JSONNode parent;
        string key;

        public JSONNode this[string k]
        {
            get
            {
                JSONNode n;
                if (children != null && children.TryGetValue(k, out n))
                    return n;
                return new JSONNode { parent = this, key = k };
            }
            set
            {
                if (children == null)
                    children = new Dictionary<string, JSONNode>();
                children[k] = value;
                Join();
            }
        }

        // A missing key equals null, as the library's own nodes do.
        public static bool operator ==(JSONNode a, object b) { return b == null ? (object)a == null || (object)a.parent != null : ReferenceEquals(a, b); }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set
            {
                this.value = value.ToString(CultureInfo.InvariantCulture);
                quoted = false;
                Join();
            }
        }

        void Join()
        {
            if ((object)parent != null)
                parent[key] = this;
            parent = null;
        }

        public override string ToString()
        {
            if (children != null)
                return "{" + string.Join(",", children.Select(p => Quote(p.Key) + ":" + p.Value)) + "}";
            return quoted ? Quote(value) : value ?? "null";
        }

        static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        internal static JSONNode Read(string s, ref int at)
        {
            Skip(s, ref at);
            JSONNode node = new JSONNode();
            // Only objects, strings and bare values are read; the library also reads arrays.
            if (s[at] == '{')
            {
                node.children = new Dictionary<string, JSONNode>();
                at++;
                Skip(s, ref at);
                while (s[at] != '}')
                {
                    string k = Read(s, ref at).value;
                    Skip(s, ref at);
                    at++; // ':'
                    node.children[k] = Read(s, ref at);
                    Skip(s, ref at);
                    if (s[at] == ',')
                        at++;
                    Skip(s, ref at);
                }
                at++;
            }
            else if (s[at] == '"')
            {
                StringBuilder sb = new StringBuilder();
                for (at++; s[at] != '"'; at++)
                    sb.Append(s[at] == '\\' ? s[++at] : s[at]);
                at++;
                node.value = sb.ToString();
                node.quoted = true;
            }
            else
            {
                int start = at;
                while (at < s.Length && ",}] \t\r\n".IndexOf(s[at]) < 0)
                    at++;
                node.value = s.Substring(start, at - start);
            }
            return node;
        }

        static void Skip(string s, ref int at)
        {
            while (at < s.Length && char.IsWhiteSpace(s[at]))
                at++;
        }
    }
}
