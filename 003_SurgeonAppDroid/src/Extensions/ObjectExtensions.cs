/*
 * Wraps any .NET object in a Java.Lang.Object so it can pass through Android APIs that only accept
 * Java objects, and unwraps it again. ToJavaObject puts the value in a JavaHolder, and ToNetObject
 * casts the held instance back and then disposes the holder, so each holder is unwrapped once.
 */
using System;

using Java.Lang;

namespace SurgeonApp.Droid.Extensions
{
    public class JavaHolder : Java.Lang.Object
    {
        public readonly object Instance;

        public JavaHolder (object instance)
        {
            this.Instance = instance;
        }
    }

    public static class ObjectExtensions
    {
        // Java.Lang.Object => .NET object
        public static TObject ToNetObject<TObject> (this Java.Lang.Object value)
        {
            if (value == null)
            {
                return default (TObject);
            }

            if (!(value is JavaHolder))
            {
                throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");
            }
            try
            {
                return (TObject)((JavaHolder)value).Instance;
            }
            finally
            {
                // Runs even when the cast to TObject throws, so the holder's Java peer is released
                // either way and must not be used after unwrapping.
                value.Dispose();
            }
        }

        // .NET object => Java.Lang.Object
        public static Java.Lang.Object ToJavaObject<TObject> (this TObject value)
        {
            // Only a null reference maps to null; a value type equal to its default, such as 0, is
            // still wrapped in a JavaHolder.
            if (object.Equals(value, default (TObject)) && !typeof (TObject).IsValueType)
            {
                return null;
            }

            return new JavaHolder(value);
        }
    }
}
