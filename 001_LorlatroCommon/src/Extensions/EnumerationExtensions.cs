/*
 * Flag helpers for enums that unbox both the enum and the value to int, then test or combine their
 * bits. When that cast fails, the checks return false and the combiners throw an ArgumentException
 * that wraps the cast error.
 */
using System;

namespace Lorlatro.Common.Extensions
{
    public static class EnumerationExtensions
    {
        public static Boolean Has<T>(this System.Enum type, T value)
        {
            try
            {
                // True when every bit of value is set in type; e.g. 3 has 2 because 3 & 2 == 2. A
                // zero value always passes, since x & 0 == 0.
                return (((int)(object)type & (int)(object)value) == (int)(object)value);
            }
            catch
            {
                return false;
            }
        }

        public static bool Is<T>(this Enum type, T value)
        {
            try
            {
                return (int)(object)type == (int)(object)value;
            }
            catch
            {
                return false;
            }
        }


        public static T Add<T>(this System.Enum type, T value)
        {
            try
            {
                // Sets value's bits and returns the result as T; e.g. 1 | 4 gives 5. The receiver
                // is unchanged, so the caller must assign the result.
                return (T)(object)((int)(object)type | (int)(object)value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    string.Format(
                        "Could not append value from enumerated type '{0}'.",
                        typeof(T).Name
                        ), ex);
            }
        }


        public static T Remove<T>(this System.Enum type, T value)
        {
            try
            {
                // Clears value's bits; e.g. 3 & ~2 gives 1.
                return (T)(object)((int)(object)type & ~(int)(object)value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    string.Format(
                        "Could not remove value from enumerated type '{0}'.",
                        typeof(T).Name
                        ), ex);
            }
        }
    }
}
