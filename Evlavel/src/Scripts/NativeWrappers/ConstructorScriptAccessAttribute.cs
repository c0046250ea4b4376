using System;

namespace Evlavel.Scripts.NativeWrappers
{
    /// <summary>
    /// Applies to constructors
    /// </summary>
    public class ConstructorScriptAccessAttribute : Attribute
    {
    }
}
