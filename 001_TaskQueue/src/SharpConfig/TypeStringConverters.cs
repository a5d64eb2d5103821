/*
 * Turn configuration text into typed values and back, with one converter class per type. Each
 * typed converter derives from TypeStringConverter<T>. Its ConvertToString receives the value as
 * object and casts it to T, and its ConvertFromString parses the text. Numbers use
 * Configuration.NumberFormat and dates use Configuration.DateTimeFormat, so writing and reading
 * share one format. Parse failures come out as the .NET Parse exceptions: FormatException for
 * malformed text and OverflowException for values outside the type's range.
 * FallbackStringConverter writes any value with ToString and refuses to read.
 */
using System;

namespace SharpConfig
{
    /// <summary>
    /// A fallback string converter for unknown types.
    /// </summary>
    internal sealed class FallbackStringConverter : ITypeStringConverter
    {
        /// <summary>
        /// Invokes <see cref="Object.ToString"/>.
        /// </summary>
        public string ConvertToString(object value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertFromString(string value, Type hint)
        {
            // Reading is always refused, so values written through this converter cannot be read
            // back by it.
            throw new NotSupportedException();
        }

        public Type ConvertibleType
        {
            // Null because this converter is bound to no single type.
            get { return null;}
        }
    }

    /// <summary>
    /// Converts boolean values.
    /// </summary>
    internal sealed class BoolStringConverter : TypeStringConverter<bool>
    {
        public override string ConvertToString(object value)
        {
            // bool.ToString writes "True" or "False", which ConvertFromString accepts because it
            // lowercases first.
            return value.ToString();
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // Lowercased with the invariant culture, so "YES", "On" and "0" all parse. Any other
            // text, including text with surrounding spaces, throws ArgumentException naming hint's
            // type.
            switch (value.ToLowerInvariant())
            {
                case "false":
                case "off":
                case "no":
                case "0":
                    return false;
                case "true":
                case "on":
                case "yes":
                case "1":
                    return true;
                default:
                    throw new ArgumentException(string.Format("The value cannot be converted to type '{0}'.", hint.FullName), "value");
            }
        }
    }

    /// <summary>
    /// Converts unsigned bytes.
    /// </summary>
    internal sealed class ByteStringConverter : TypeStringConverter<byte>
    {
        public override string ConvertToString(object value)
        {
            return value.ToString();
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // Uses Configuration.NumberFormat. For example, "256" throws OverflowException because
            // byte holds 0 to 255.
            return byte.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts characters.
    /// </summary>
    internal sealed class CharStringConverter : TypeStringConverter<char>
    {
        public override string ConvertToString(object value)
        {
            return value.ToString();
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The text must be exactly one character, so "" or "ab" throws FormatException.
            return char.Parse(value);
        }
    }

    /// <summary>
    /// Converts DateTimes.
    /// </summary>
    internal sealed class DateTimeStringConverter : TypeStringConverter<DateTime>
    {
        public override string ConvertToString(object value)
        {
            // The same format is used to write and to parse, so a written date reads back with it.
            return ((DateTime)value).ToString(Configuration.DateTimeFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            return DateTime.Parse(value, Configuration.DateTimeFormat);
        }
    }

    /// <summary>
    /// Converts decimals.
    /// </summary>
    internal sealed class DecimalStringConverter : TypeStringConverter<decimal>
    {
        public override string ConvertToString(object value)
        {
            return ((decimal)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // decimal.Parse with only a provider accepts a sign, a decimal point and thousands
            // separators, but not an exponent.
            return decimal.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts doubles.
    /// </summary>
    internal sealed class DoubleStringConverter : TypeStringConverter<double>
    {
        public override string ConvertToString(object value)
        {
            return ((double)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // double.Parse with only a provider accepts a sign, a decimal point, an exponent and
            // thousands separators.
            return double.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts enumerations.
    /// </summary>
    internal sealed class EnumStringConverter : TypeStringConverter<Enum>
    {
        public override string ConvertToString(object value)
        {
            return value.ToString();
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // Trim off the type name if it's specified.
            int idx = value.LastIndexOf('.');
            // Only the part after the last dot is kept and trimmed, so "MyEnum.Value" becomes
            // "Value". Text with no dot is passed on untrimmed.
            if (idx >= 0)
            {
                value = value.Substring(idx + 1, value.Length - idx - 1).Trim();
            }

            // This Enum.Parse overload is case-sensitive, and hint must be the target enum type.
            // Comma-separated names combine for flags enums, and unknown names throw
            // ArgumentException.
            return Enum.Parse(hint, value);
        }
    }

    /// <summary>
    /// Converts 16-bit signed integers.
    /// </summary>
    internal sealed class Int16StringConverter : TypeStringConverter<Int16>
    {
        public override string ConvertToString(object value)
        {
            return ((Int16)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The range is -32768 to 32767, so "40000" throws OverflowException.
            return Int16.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts 32-bit signed integers.
    /// </summary>
    internal sealed class Int32StringConverter : TypeStringConverter<Int32>
    {
        public override string ConvertToString(object value)
        {
            return ((Int32)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The range is about plus or minus 2.1 billion, and text outside it throws
            // OverflowException.
            return Int32.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts 64-bit signed integers.
    /// </summary>
    internal sealed class Int64StringConverter : TypeStringConverter<Int64>
    {
        public override string ConvertToString(object value)
        {
            return ((Int64)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // Text outside the 64-bit signed range throws OverflowException.
            return Int64.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts signed bytes.
    /// </summary>
    internal sealed class SByteStringConverter : TypeStringConverter<SByte>
    {
        public override string ConvertToString(object value)
        {
            return ((SByte)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The range is -128 to 127, so "200" throws OverflowException.
            return SByte.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts floats.
    /// </summary>
    internal sealed class SingleStringConverter : TypeStringConverter<Single>
    {
        public override string ConvertToString(object value)
        {
            return ((Single)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // Accepts the same forms as the double converter and parses them to single precision.
            return Single.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts strings.
    /// </summary>
    internal sealed class StringStringConverter : TypeStringConverter<string>
    {
        public override string ConvertToString(object value)
        {
            // Strings are written as they are, with no quoting.
            return value.ToString();
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The text is returned as it is, with no trimming or unescaping.
            return value;
        }
    }

    /// <summary>
    /// Converts 16-bit unsigned integers.
    /// </summary>
    internal sealed class UInt16StringConverter : TypeStringConverter<UInt16>
    {
        public override string ConvertToString(object value)
        {
            return ((UInt16)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The range is 0 to 65535, and negative text such as "-1" throws OverflowException.
            return UInt16.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts 32-bit unsigned integers.
    /// </summary>
    internal sealed class UInt32StringConverter : TypeStringConverter<UInt32>
    {
        public override string ConvertToString(object value)
        {
            return ((UInt32)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // Negative text throws OverflowException, as with the other unsigned types.
            return UInt32.Parse(value, Configuration.NumberFormat);
        }
    }

    /// <summary>
    /// Converts 64-bit unsigned integers.
    /// </summary>
    internal sealed class UInt64StringConverter : TypeStringConverter<UInt64>
    {
        public override string ConvertToString(object value)
        {
            return ((UInt64)value).ToString(Configuration.NumberFormat);
        }

        public override object ConvertFromString(string value, Type hint)
        {
            // The range is 0 to 2^64 - 1, and negative text throws OverflowException.
            return UInt64.Parse(value, Configuration.NumberFormat);
        }
    }
}
