using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common.UI.Helpers;

namespace Common.UI.ServiceLocator.Impl
{
    /// <summary>
    ///     <see cref="IProgress" /> implementatin that should be used by all Wpf applications
    /// </summary>
    public class Progress : ZALRIRO.Common.Utils.IProgress
    {
        /// <summary>
        ///     Creates new <see cref="IProgressContext" /> without title and cancel button
        /// </summary>
        /// <returns>New <see cref="IProgressContext" /></returns>
        public ZALRIRO.Common.Utils.IProgressContext CreateNewProgress()
        {
            // Created through the dispatcher so the window belongs to the UI thread whatever
            // thread calls this.
            var progress = (WindowProgress)Application.Current.Dispatcher.Invoke(
                (Func<object>)( () => new WindowProgress( ) ) );
            // Owner can only be set from the UI thread. From other threads the window stays
            // without an owner.
            if (progress.CheckAccess())
            {
                // Null when no window is active, which leaves the progress window without an
                // owner.
                var currentWindow = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);
                progress.Owner = currentWindow;
            }
            return progress;
        }

        /// <summary>
        ///     Creates new <see cref="IProgressContext" />
        /// </summary>
        /// <param name="title">Window title</param>
        /// <param name="isCancelButtonVisible">If set to <c>true</c> cancel button is visible.</param>
        /// <returns>New <see cref="IProgressContext" /></returns>
        public ZALRIRO.Common.Utils.IProgressContext CreateNewProgress(string title, bool isCancelButtonVisible = false)
        {
            // Unlike the other overloads, Owner is set inside the dispatcher call, so it is set
            // from any calling thread.
            return
                (WindowProgress)
                Application.Current.Dispatcher.Invoke(
                    (Func<object>)(
                        () =>
                        {
                            var currentWindow = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);

                            return new WindowProgress(null, title, isCancelButtonVisible)
                            {
                                Owner = currentWindow
                            };
                        } ) );
        }

        /// <summary>
        ///     Creates new <see cref="IProgressContext" />
        /// </summary>
        /// <param name="title">Window title</param>
        /// <param name="caption">Window caption</param>
        /// <param name="isCancelButtonVisible">If set to <c>true</c> cancel button is visible.</param>
        /// <param name="forceCancelTime">
        ///     Force enable cancel button after specified <see cref="TimeSpan" />. If null, default is
        ///     used
        /// </param>
        /// <returns>New <see cref="IProgressContext" /></returns>
        public ZALRIRO.Common.Utils.IProgressContext CreateNewProgress(string title, string caption, bool isCancelButtonVisible = false, TimeSpan? forceCancelTime = null)
        {
            // Same thread rule as the parameterless overload: Owner is set only when called on the
            // UI thread.
            var progress = (WindowProgress)Application.Current.Dispatcher.Invoke(
                (Func<object>)(
                    () => new WindowProgress(null, title, caption, isCancelButtonVisible, forceCancelTime) ));
            if (progress.CheckAccess())
            {
                var currentWindow = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);
                progress.Owner = currentWindow;
            }
            return progress;
        }

        /// <summary>
        ///     Pokazuje <see cref="IProgressContext" /> koji je ranije kreiran
        /// </summary>
        /// <param name="progressContext">Kreirani <see cref="IProgressContext" /> koji treba da se prikaze</param>
        public void Show(ZALRIRO.Common.Utils.IProgressContext progressContext)
        {
            // ShowDialog runs on the UI thread and blocks the calling thread until the window
            // closes.
            Application.Current.Dispatcher.Invoke( (Action)(
                () =>
                    {
                        if (progressContext.IsCancelButtonVisible)
                            ( (WindowProgress)progressContext ).ShowDialog();
                        else
                        {
                            // The wait cursor is used only when there is no cancel button, so the
                            // pointer stays normal for cancelling. The cursor is restored when the
                            // dialog closes.
                            using (new OverrideCursor(Cursors.Wait))
                            {
                                ( (WindowProgress)progressContext ).ShowDialog();
                            }
                        }
                    } ) );
        }
    }
}
