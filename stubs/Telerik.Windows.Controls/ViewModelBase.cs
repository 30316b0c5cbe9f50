// Stand-in for Telerik UI for WPF's ViewModelBase, which no registry here serves.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Base of view models: raises PropertyChanged by name or by a property expression, and runs work on the UI thread.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(GetPropertyName(propertyExpression));
        }

        private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            if (propertyExpression.Body is MemberExpression member)
                return member.Member.Name;
            if (propertyExpression.Body is UnaryExpression unary && unary.Operand is MemberExpression operand)
                return operand.Member.Name;
            throw new ArgumentException("The expression does not name a property.", nameof(propertyExpression));
        }

        /// <summary>Runs the action on the application's UI thread, or at once where there is none or this is it.</summary>
        public static void InvokeOnUIThread(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        public static void BeginInvokeOnUIThread(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(action);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
