/*
 * Holds one process-wide setting that any caller can read or change.
 */
namespace Evlavel
{
    public static class UISetup
    {
        public static bool DisableHardwareAcceleration { get; set; }
    }
}
