using System;

namespace Evlavel.Scripts.NativeWrappers
{
    /// <summary>
    /// Describes values only available in debug
    /// </summary>
    public class ScriptAccessDebugAttribute : Attribute
    {
    }
}
