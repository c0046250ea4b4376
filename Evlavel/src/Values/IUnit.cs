/*
 * Unit contract that exposes only the IsUS check.
 */
#nullable enable

namespace Evlavel.Values
{
    public interface IUnit
    {
        bool IsUS();
    }
}
