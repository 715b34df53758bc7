#nullable enable
using System;

namespace DataFileTools
{
    /// <summary>
    /// Provides extension methods for the <see cref="DataType"/> enumeration to facilitate type classification and
    /// conversion operations. 
    /// </summary>
    public static class DataTypeExtensions
    {
        /// <summary>
        /// Determines whether the specified <see cref="DataType"/> represents a numeric type.
        /// </summary>
        /// <remarks>Numeric types include:  <see cref="DataType.Byte"/>, <see cref="DataType.Short"/>,
        /// <see cref="DataType.Int"/>,  <see cref="DataType.Long"/>, <see cref="DataType.Float"/>, and <see
        /// cref="DataType.Double"/>. Non-numeric types are <see cref="DataType.String"/> and <see
        /// cref="DataType.Null"/>.</remarks>
        /// <param name="dataType">The <see cref="DataType"/> to evaluate.</param>
        /// <returns><see langword="true"/> if <paramref name="dataType"/> is a numeric type, such as  <see cref="DataType.Byte"/>,
        /// <see cref="DataType.Short"/>, <see cref="DataType.Int"/>,  <see cref="DataType.Long"/>, 
        /// <see cref="DataType.Float"/>, or <see cref="DataType.Double"/>; otherwise, <see langword="false"/>.</returns>
        public static bool IsNumeric(this DataType dataType)
        {
            // Everything except String and Null counts as numeric, so any new DataType member
            // would be numeric by default.
            return dataType != DataType.String && dataType != DataType.Null;
        }

        /// <summary>
        /// Determines whether the specified <see cref="DataType"/> represents an integer type.
        /// </summary>
        /// <remarks>Integer types include <see cref="DataType.Byte"/>, <see cref="DataType.Short"/>,
        /// <see cref="DataType.Int"/>,  and <see cref="DataType.Long"/>. Other data types, such as floating-point or
        /// string, are not considered integer types.</remarks>
        /// <param name="dataType">The <see cref="DataType"/> to evaluate.</param>
        /// <returns><see langword="true"/> if <paramref name="dataType"/> is an integer type; otherwise, <see langword="false"/>.</returns>
        public static bool IsInteger(this DataType dataType)
        {
            return dataType == DataType.Byte || dataType == DataType.Short || dataType == DataType.Int ||
                   dataType == DataType.Long;
        }

        /// <summary>
        /// Determines whether the specified <see cref="DataType"/> represents a floating-point numeric type.
        /// </summary>
        /// <param name="dataType">The <see cref="DataType"/> to evaluate.</param>
        /// <returns><see langword="true"/> if <paramref name="dataType"/> is <see cref="DataType.Float"/> or <see
        /// cref="DataType.Double"/>; otherwise, <see langword="false"/>.</returns>
        public static bool IsFloatingPoint(this DataType dataType)
        {
            return dataType == DataType.Float || dataType == DataType.Double;
        }

        /// <summary>
        /// Converts the specified <see cref="DataType"/> to its corresponding .NET system type.
        /// </summary>
        /// <param name="dataType">The <see cref="DataType"/> to convert.</param>
        /// <returns>The .NET <see cref="Type"/> that corresponds to the specified <see cref="DataType"/>.</returns>
        /// <exception cref="NotSupportedException">Thrown if <paramref name="dataType"/> does not have a corresponding system type.</exception>
        public static Type ToSystemType(this DataType dataType)
        {
            return dataType switch
            {
                DataType.Null => typeof(double), // Null DBase fields are treated as double.
                DataType.Byte => typeof(byte),
                DataType.Short => typeof(short),
                DataType.Int => typeof(int),
                DataType.Long => typeof(long),
                DataType.Float => typeof(float),
                DataType.Double => typeof(double),
                DataType.String => typeof(string),
                _ => throw new NotSupportedException($"DataType '{dataType}' does not have a corresponding system type.")
            };
        }
    }
}
