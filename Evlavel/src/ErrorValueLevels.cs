/*
 * Severity levels stored as bytes: Error is 0, Warning 1, Note 2.
 */
using Evlavel.Values;

namespace Evlavel
{
    public enum ErrorValueLevels : byte
    {
        Error,
        Warning,
        Note
    }
}
