/*
 * Holds a settable delegate, null until assigned, for asking whether the current thread is the UI
 * thread.
 */
using System;

namespace Evlavel
{
    public static class TryResultHelpers
    {
        public static Func<bool> IsInUIThread { get; set; }
    }
}
