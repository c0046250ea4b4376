/*
 * Attribute recording one field type, given at construction and read back unchanged through
 * FieldType.
 */
using System;

namespace Evlavel.Scripts.NativeWrappers
{
    public class BlanketFieldScriptAccessAttribute : Attribute
    {
        public BlanketFieldScriptAccessAttribute(Type type)
        {
            this.FieldType = type;
        }

        public Type FieldType { get; }
    }
}
