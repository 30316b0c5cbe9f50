namespace Common.UI.Windows
{
    /// <summary>
    /// The kind of a message; it picks the dialog's icon and header.
    /// </summary>
    public enum MessageType
    {
        Information,
        Tip,
        Warning,
        Error,
        Question
    }
}
