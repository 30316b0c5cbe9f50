namespace Common.UI.Helpers
{
    /// <summary>
    /// Makes EventArgs&lt;T&gt; with the value's type inferred.
    /// </summary>
    public static class EventArgsFactory
    {
        public static EventArgs<T> Create<T>(T parameter)
        {
            return new EventArgs<T>(parameter);
        }
    }
}
