/*
 * Internal marker attribute with no members, visible only inside this assembly.
 */
using System;

#pragma warning disable
namespace Microsoft.CodeAnalysis {
  internal sealed class EmbeddedAttribute : Attribute { }
}
