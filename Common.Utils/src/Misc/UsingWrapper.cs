using System;

namespace Common.Utils.Misc
{
    /// <summary>
    /// Wraps a value for a using block: disposing runs the given action on the value, once.
    /// </summary>
    public class UsingWrapper<T> : IDisposable
    {
        private Action<T> _onDispose;

        public UsingWrapper(T value, Action<T> onDispose)
        {
            Value = value;
            _onDispose = onDispose;
        }

        public T Value { get; }

        public void Dispose()
        {
            var onDispose = _onDispose;
            _onDispose = null;
            onDispose?.Invoke(Value);
        }
    }
}
