/*
 * Marker attribute with no members, for types, constructors, methods and fields, and not
 * inherited.
 */
#pragma warning disable 1591

using System;

[global::System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field, Inherited = false)]
internal sealed class NoCopyAttribute : Attribute
{
}
#pragma warning restore 1591
