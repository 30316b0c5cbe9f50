/*
 * Declares a factory for progress displays: the CreateNewProgress overloads build an
 * IProgressContext for callers to report to, and Show displays one.
 */
using System;

namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// Creates and shows progress displays.
    /// </summary>
    public interface IProgress
    {
        IProgressContext CreateNewProgress();

        IProgressContext CreateNewProgress(string title, bool isCancelButtonVisible = false);

        IProgressContext CreateNewProgress(string title, string caption, bool isCancelButtonVisible = false, TimeSpan? forceCancelTime = null);

        void Show(IProgressContext progressContext);
    }
}
