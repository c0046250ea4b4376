namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// Required for net45 (https://github.com/dotnet/roslyn/issues/19326).
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute { }
}
