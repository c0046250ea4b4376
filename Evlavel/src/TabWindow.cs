using System;

namespace Evlavel
{
    /// <summary>
    /// The argument passed to OnClosing.
    /// </summary>
    public enum ClosingTrigger
    {
        Passive,
        Forced,
        Normal
    }

    /// <summary>
    /// The callbacks are plain delegate properties: assigning one replaces the earlier handler, and
    /// an unset one is null, so invokers must check for null.
    /// </summary>
    public interface ITabWindow
    {
        string Path { get; }
        string Title { get; set; }
        object Icon { get; set; }

        /// <summary>
        /// Useful for individual tab window views, also used by <see cref="TabExtentions.SetAsLoading"/>.
        /// </summary>
        bool IsLoading { get; set; }
        /// <summary>
        /// Null is a third value besides true and false, so callers must handle it.
        /// </summary>
        bool? IsActive { get; }

        /// <summary>
        /// If it's a webview, this will take some time, new are slow. So if you are using this to switch the current window,
        /// if it returns false, don't change the selected tab.
        /// </summary>
        bool TryActivate();

        Action<ClosingTrigger> OnClosing { get; set; }

        /// <summary>
        /// Gets invoked before <see cref="OnClosing"/> when a tab window is closing. Use this to stop the closing cancelling <see cref="ClosingAttempt.Interrupt"/>.
        /// For example when a file is not saved and you don't want it to be closed;
        /// </summary>
        Action<ClosingAttempt> OnTryClosing { get; set; }

        /// <summary>
        /// Gets triggered anytime the <see cref="TabWindowState.IsTabActive"/> or <see cref="TabWindowState.IsWindowActive"/>.
        /// </summary>
        Action<TabWindowState> OnStateChanged { get; set; }

        /// <summary>
        /// Return true to stop tabs from getting focus back on clicking on them. This is useful if you made your current tab explorer fixedwindow.
        /// </summary>
        Func<object, bool> OnSetFocus { get; set; }
    }
}
