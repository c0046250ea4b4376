/*
 * Mutable holder for one path string, null until set.
 */
namespace Evlavel.Values
{
    public class XrefValue
    {
        public string Path { get; set; }
    }
}
