/*
 * Mutable pair of a magnitude and unit text; its default is 0 and null.
 */
namespace Evlavel.Values
{
    public struct NumberElement
    {
        public double Magnitude { get; set; }
        public string UnitText { get; set; }
    }
}
