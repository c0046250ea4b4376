/*
 * Two unit systems, numbered from one, so the default value zero matches neither.
 */
using System.Runtime.CompilerServices;

namespace PsychroLib
{
    public enum UnitSystem
    {
        IP = 1,
        SI = 2
    }
}
