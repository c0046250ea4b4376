/*
 * Carries one mouse event's button values, click count, offsets, vertical delta, target key and
 * modifier flags, all settable. LeftButton is 1 and RightButton is 2, typed long like Button and
 * Buttons.
 */
namespace Evlavel.Events
{
    public class MouseEventArgs
    {
        public const long LeftButton = 1;
        public const long RightButton = 2;

        public long ClickCount { get; set; }

        public long Button { get; set; }
        public long Buttons { get; set; }

        public double OffsetX { get; set; }
        public double OffsetY { get; set; }

        public double DeltaY { get; set; }

        public string TargetKey { get; set; }

        public bool IsCtrlDown { get; set; }

        public bool IsShiftDown { get; set; }

        public bool IsAltDown { get; set; }
    }
}
