using System.Collections.Generic;
using System.Linq;

namespace Evlavel
{
    public class ClosingAttempt
    {
        /// <summary>
        /// Private so an attempt can only come from Generate, which runs every handler.
        /// </summary>
        private ClosingAttempt(ITabWindow[] tabWindows)
        {
            TabWindows = tabWindows;
        }

        /// <param name="tabWindows">
        /// A collection of <see cref="ITabWindow"/>, the windows you want to close.
        /// </param>
        public static ClosingAttempt Generate(IEnumerable<ITabWindow> tabWindows)
        {
            // Copied to an array so handlers and caller see one fixed list.
            var attempt = new ClosingAttempt(tabWindows.ToArray());

            foreach (ITabWindow tabWindow in attempt.TabWindows)
            {
                // Every handler runs, even after an earlier one set Interrupt; unset handlers are
                // skipped.
                tabWindow.OnTryClosing?.Invoke(attempt);
            }

            return attempt;
        }

        /// <summary>
        /// The windows that will be closed.
        /// </summary>
        public ITabWindow[] TabWindows { get; }

        /// <summary>
        /// If set to true after the <see cref="ITabWindow.OnTryClosing"/> invocation, the windows won't be closed.
        /// </summary>
        public bool Interrupt { get; set; }

        /// <summary>
        /// Some additional data.
        /// </summary>
        public object Data { get; set; }
    }
}
