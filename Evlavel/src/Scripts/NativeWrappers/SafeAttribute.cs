/*
 * Empty marker attribute; applying it adds only its presence.
 */
using System;

namespace Evlavel.Scripts.NativeWrappers
{
    public class SafeAttribute : Attribute
    {
    }
}
