// Stand-in for the SDK-bundled MiniJSON class (static jsonEncode: Hashtable/Dictionary, lists and primitives to JSON text).
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON
{
    public static string jsonEncode(object json)
    {
        var sb = new StringBuilder();
        return Encode(json, sb) ? sb.ToString() : null;
    }

    static bool Encode(object v, StringBuilder sb)
    {
        switch (v)
        {
            case null: sb.Append("null"); return true;
            case string s: EncodeString(s, sb); return true;
            case char c: EncodeString(c.ToString(), sb); return true;
            case bool b: sb.Append(b ? "true" : "false"); return true;
            case IDictionary d:
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in d)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    EncodeString(e.Key.ToString(), sb);
                    sb.Append(':');
                    if (!Encode(e.Value, sb)) return false;
                }
                sb.Append('}');
                return true;
            case IEnumerable list:
                sb.Append('[');
                first = true;
                foreach (var e in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    if (!Encode(e, sb)) return false;
                }
                sb.Append(']');
                return true;
            case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                sb.Append(Convert.ToString(n, CultureInfo.InvariantCulture));
                return true;
            default: EncodeString(v.ToString(), sb); return true;
        }
    }

    static void EncodeString(string s, StringBuilder sb)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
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
}
