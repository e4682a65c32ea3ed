using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes, won't instantiate these dummy classes, ignore complains
#pragma warning disable IDE0060

//workaround for is_read_only / CodeAnalysis.EmbeddedAttribute problem, see here: https://github.com/dotnet/roslyn/issues/45510

#if NETSTANDARD2_0

namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    sealed class IsReadOnlyAttribute : Attribute
    {
    }
}

#endif
