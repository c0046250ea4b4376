/*
 * Immutable pair of flags for whether a tab and its window are active, set only through the
 * constructor.
 */
namespace Evlavel
{
    public struct TabWindowState
    {
        public TabWindowState(bool isTabActive, bool isWindowActive)
        {
            IsTabActive = isTabActive;
            IsWindowActive = isWindowActive;
        }

        public bool IsTabActive { get; }
        public bool IsWindowActive { get; }
    }
}
