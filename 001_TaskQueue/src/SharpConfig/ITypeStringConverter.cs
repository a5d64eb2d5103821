/*
 * Converts values to and from strings; ConvertibleType names the handled type.
 */
using System;

namespace SharpConfig
{
    public interface ITypeStringConverter
    {
        string ConvertToString(object value);
        object ConvertFromString(string value, Type hint);
        Type ConvertibleType { get; }
    }
}
