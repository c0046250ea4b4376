/*
 * Holds one static, settable bundle context shared by every caller; NodeItem.Geometry reads it on
 * each access.
 */
namespace Evlavel.Library.Bundling
{
    public static class Bundling
    {
        public static IBundleContext Context { get; set; }
    }
}
