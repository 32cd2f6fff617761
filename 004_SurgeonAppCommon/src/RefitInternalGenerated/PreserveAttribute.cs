/*
 * Declares an internal marker attribute in RefitInternalGenerated. It can be applied to classes,
 * structs, enums, constructors, methods, properties, fields, events, interfaces and delegates. It
 * has no behaviour; its only content is the two public flags AllMembers and Conditional.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive;
using System.Runtime.CompilerServices;

// Disable XML doc warnings for generated client
#pragma warning disable 1591

namespace RefitInternalGenerated
{
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute {
        //
        // Fields
        //
        public bool AllMembers;
        
        /// <summary>
        /// Both flags are plain public fields, so they are set with named arguments at the usage
        /// site, for example [Preserve(AllMembers = true)].
        /// </summary>
        public bool Conditional;
    }
}
