// Stand-in for SharpConfig's core (Configuration, Section, Setting, TypeStringConverter<T>): sections of named string settings, typed access through the project's converters, binary save/load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SharpConfig
{
    public abstract class TypeStringConverter<T> : ITypeStringConverter
    {
        public abstract string ConvertToString(object value);
        public abstract object ConvertFromString(string value, Type hint);
        public Type ConvertibleType => typeof(T);
    }

    public abstract class ConfigurationElement
    {
        protected ConfigurationElement(string name) { Name = name; }
        public string Name { get; set; }
        public Comment? Comment { get; set; }
    }

    public class Configuration : IEnumerable<Section>
    {
        public static NumberFormatInfo NumberFormat { get; set; } = CultureInfo.InvariantCulture.NumberFormat;
        public static DateTimeFormatInfo DateTimeFormat { get; set; } = CultureInfo.InvariantCulture.DateTimeFormat;
        public static char[] ValidCommentChars { get; } = { '#', ';' };
        public static char ArrayElementSeparator { get; set; } = ',';

        static readonly Dictionary<Type, ITypeStringConverter> s_Converters = new ITypeStringConverter[]
        {
            new BoolStringConverter(), new ByteStringConverter(), new CharStringConverter(), new DateTimeStringConverter(),
            new DecimalStringConverter(), new DoubleStringConverter(), new EnumStringConverter(), new Int16StringConverter(),
            new Int32StringConverter(), new Int64StringConverter(), new SByteStringConverter(), new SingleStringConverter(),
            new StringStringConverter(), new UInt16StringConverter(), new UInt32StringConverter(), new UInt64StringConverter(),
        }.ToDictionary(c => c.ConvertibleType);
        static readonly ITypeStringConverter s_Fallback = new FallbackStringConverter();

        internal static ITypeStringConverter FindTypeStringConverter(Type type)
        {
            if (type.IsEnum) type = typeof(Enum);
            return s_Converters.TryGetValue(type, out var c) ? c : s_Fallback;
        }
        /// <summary>
        /// Registering a second converter for a type replaces the first in this stub, whereas
        /// SharpConfig throws InvalidOperationException when a converter for that type is already
        /// registered.
        /// </summary>
        public static void RegisterTypeStringConverter(ITypeStringConverter converter) => s_Converters[converter.ConvertibleType] = converter;

        readonly List<Section> m_Sections = new List<Section>();

        public int SectionCount => m_Sections.Count;
        public IEnumerator<Section> GetEnumerator() => m_Sections.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(Section section)
        {
            if (Contains(section.Name)) throw new ArgumentException("The section '" + section.Name + "' already exists.");
            m_Sections.Add(section);
        }
        public Section Add(string sectionName) { var s = new Section(sectionName); Add(s); return s; }
        public bool Remove(string sectionName) => m_Sections.RemoveAll(s => Same(s.Name, sectionName)) > 0;
        public void Clear() => m_Sections.Clear();
        public bool Contains(string sectionName) => m_Sections.Any(s => Same(s.Name, sectionName));

        // As in SharpConfig, reading a section that does not exist creates it.
        public Section this[string name]
        {
            get => m_Sections.FirstOrDefault(s => Same(s.Name, name)) ?? Add(name);
        }

        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        // Binary layout: section count, then per section its name, comment and settings (name, comment, raw value).
        public void SaveToBinaryFile(string filename)
        {
            using var w = new BinaryWriter(File.Create(filename), Encoding.UTF8);
            w.Write(m_Sections.Count);
            foreach (var s in m_Sections)
            {
                w.Write(s.Name); WriteComment(w, s.Comment);
                w.Write(s.SettingCount);
                foreach (var st in s)
                {
                    w.Write(st.Name); WriteComment(w, st.Comment);
                    w.Write(st.RawValue ?? string.Empty);
                }
            }
        }

        public static Configuration LoadFromBinaryFile(string filename)
        {
            using var r = new BinaryReader(File.OpenRead(filename), Encoding.UTF8);
            var cfg = new Configuration();
            int sections = r.ReadInt32();
            for (int i = 0; i < sections; i++)
            {
                var s = new Section(r.ReadString()) { Comment = ReadComment(r) };
                int settings = r.ReadInt32();
                for (int j = 0; j < settings; j++)
                {
                    var st = new Setting(r.ReadString()) { Comment = ReadComment(r) };
                    st.RawValue = r.ReadString();
                    s.Add(st);
                }
                cfg.Add(s);
            }
            return cfg;
        }

        static void WriteComment(BinaryWriter w, Comment? c)
        {
            w.Write(c.HasValue);
            if (c.HasValue) { w.Write(c.Value.Value ?? string.Empty); w.Write(c.Value.Symbol); }
        }
        static Comment? ReadComment(BinaryReader r) => r.ReadBoolean() ? new Comment(r.ReadString(), r.ReadChar()) : (Comment?)null;
    }

    public class Section : ConfigurationElement, IEnumerable<Setting>
    {
        readonly List<Setting> m_Settings = new List<Setting>();

        public Section(string name) : base(name) { }

        public int SettingCount => m_Settings.Count;
        public IEnumerator<Setting> GetEnumerator() => m_Settings.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(Setting setting)
        {
            if (Contains(setting.Name)) throw new ArgumentException("The setting '" + setting.Name + "' already exists.");
            m_Settings.Add(setting);
        }
        public Setting Add(string settingName) { var s = new Setting(settingName); Add(s); return s; }
        public bool Remove(string settingName) => m_Settings.RemoveAll(s => Configuration.Same(s.Name, settingName)) > 0;
        public bool Contains(string settingName) => m_Settings.Any(s => Configuration.Same(s.Name, settingName));

        // As in SharpConfig, reading a setting that does not exist creates it with an empty value.
        public Setting this[string name]
        {
            get => m_Settings.FirstOrDefault(s => Configuration.Same(s.Name, name)) ?? Add(name);
        }
    }

    public class Setting : ConfigurationElement
    {
        public Setting(string name) : base(name) { RawValue = string.Empty; }
        public Setting(string name, object value) : base(name) { SetValue(value); }

        public string RawValue { get; set; }
        public bool IsArray => RawValue.Length >= 2 && RawValue[0] == '{' && RawValue[RawValue.Length - 1] == '}';

        public string StringValue { get => GetValue<string>(); set => SetValue(value); }
        public int IntValue { get => GetValue<int>(); set => SetValue(value); }
        public float FloatValue { get => GetValue<float>(); set => SetValue(value); }
        public bool BoolValue { get => GetValue<bool>(); set => SetValue(value); }
        public string[] StringValueArray { get => GetValueArray<string>(); set => SetValue(value); }

        public T GetValue<T>() => (T)GetValue(typeof(T));
        public object GetValue(Type type)
        {
            if (type.IsArray) throw new InvalidOperationException("Use GetValueArray for arrays.");
            return Convert(RawValue, type);
        }
        public T[] GetValueArray<T>() => Elements(RawValue).Select(e => (T)Convert(e, typeof(T))).ToArray();

        public void SetValue(object value)
        {
            if (value == null) { RawValue = string.Empty; return; }
            if (value is Array arr && !(value is string))
            {
                var sep = Configuration.ArrayElementSeparator.ToString();
                RawValue = "{" + string.Join(sep, arr.Cast<object>().Select(e => QuoteElement(e == null ? string.Empty : ToText(e)))) + "}";
            }
            else RawValue = ToText(value);
        }

        static string ToText(object value) => Configuration.FindTypeStringConverter(value.GetType()).ConvertToString(value);

        static object Convert(string text, Type type)
        {
            var nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null) { if (string.IsNullOrEmpty(text)) return null; type = nullable; }
            try { return Configuration.FindTypeStringConverter(type).ConvertFromString(text, type); }
            catch (Exception e) { throw new InvalidCastException("The setting value '" + text + "' cannot be converted to " + type.Name + ".", e); }
        }

        // Array elements are joined by ArrayElementSeparator inside braces; an element holding the
        // separator, a quote, a brace or a backslash (or an empty one) is quoted with \" and \\ escapes.
        static string QuoteElement(string e)
        {
            char sep = Configuration.ArrayElementSeparator;
            if (e.Length > 0 && e.IndexOfAny(new[] { sep, '"', '{', '}', '\\' }) < 0 && e.Trim() == e) return e;
            return "\"" + e.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static List<string> Elements(string raw)
        {
            var list = new List<string>();
            if (raw == null) return list;
            raw = raw.Trim();
            if (raw.Length < 2 || raw[0] != '{' || raw[raw.Length - 1] != '}')
            {
                if (raw.Length > 0) list.Add(raw);
                return list;
            }
            string body = raw.Substring(1, raw.Length - 2);
            if (body.Trim().Length == 0) return list;
            char sep = Configuration.ArrayElementSeparator;
            var sb = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (quoted)
                {
                    if (c == '\\' && i + 1 < body.Length) sb.Append(body[++i]);
                    else if (c == '"') quoted = false;
                    else sb.Append(c);
                }
                else if (c == '"' && sb.ToString().Trim().Length == 0) { sb.Clear(); quoted = wasQuoted = true; }
                else if (c == sep) { list.Add(wasQuoted ? sb.ToString() : sb.ToString().Trim()); sb.Clear(); wasQuoted = false; }
                else if (!wasQuoted) sb.Append(c);
            }
            list.Add(wasQuoted ? sb.ToString() : sb.ToString().Trim());
            return list;
        }
    }
}
