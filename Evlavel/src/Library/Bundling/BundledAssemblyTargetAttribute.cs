/*
 * Marker attribute with no members; only its presence carries meaning.
 */
using System;

namespace Evlavel.Library.Bundling
{
    public class BundledAssemblyTargetAttribute : Attribute
    {
    }
}
