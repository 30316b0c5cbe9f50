namespace Common.UI.Windows
{
    /// <summary>
    /// The button the user chose in a message dialog.
    /// </summary>
    public enum MessageWindowResult
    {
        Yes,
        No,
        YesToAll,
        NoToAll,
        Cancel,
        Close
    }
}
