/*
 * Declares an internal marker attribute with two boolean fields and no logic of its own. It can be
 * applied to types, constructors, methods, properties, fields, events, interfaces and delegates.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;

using Refit;

namespace RefitInternalGenerated
{
    using System;
    
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    sealed class PreserveAttribute : System.Attribute
    {
        
        public bool AllMembers;
        
        public bool Conditional;
    }
}
