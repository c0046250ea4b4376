/*
 * Attribute recording any number of property types; with no arguments, params makes PropertyTypes
 * an empty array.
 */
using System;

namespace Evlavel.Scripts.NativeWrappers
{
    public class BlanketPropertyScriptAccessAttribute : Attribute
    {
        public BlanketPropertyScriptAccessAttribute(params Type[] types)
        {
            this.PropertyTypes= types;
        }

        public Type[] PropertyTypes { get; }
    }
}
