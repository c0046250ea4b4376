/*
 * Mutable value type grouping t, p, region and x for one state.
 */
using PsychroLib;

namespace SteamProperties
{
    struct STATE
    {
        public double t;
        public double p;
        public int region;
        public double x;
    }
}
