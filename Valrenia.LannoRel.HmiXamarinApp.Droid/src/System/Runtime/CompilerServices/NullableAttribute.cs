/*
 * Internal attribute that carries a byte array of nullable flags.
 */
using System;

#pragma warning disable
namespace System.Runtime.CompilerServices {
  [AttributeUsage(
      AttributeTargets.Class
    | AttributeTargets.Event
    | AttributeTargets.Field
    | AttributeTargets.GenericParameter
    | AttributeTargets.Parameter
    | AttributeTargets.Property
    | AttributeTargets.ReturnValue
  , Inherited = false, AllowMultiple = false)]
  internal sealed class NullableAttribute : Attribute {
    public readonly byte[] NullableFlags;
    /// <summary>
    /// The single-byte form wraps its value in a one-element array; the array form stores the given
    /// array reference as it is.
    /// </summary>
    public NullableAttribute(byte NullableFlags) { this.NullableFlags = new byte[] { NullableFlags }; }
    public NullableAttribute(byte[] NullableFlags) { this.NullableFlags = NullableFlags; }
  }
}
