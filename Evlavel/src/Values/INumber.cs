/*
 * A magnitude with a possibly null unit, plus conversion to a requested unit.
 */
#nullable enable

namespace Evlavel.Values
{
    public interface INumber
    {
        double Magnitude { get; }
        IUnit? Unit { get; }
        double ToDoubleOrThrow(IUnit unit);

        INumber WithUnit(IUnit unit);
    }
}
