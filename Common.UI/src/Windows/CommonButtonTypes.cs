namespace Common.UI.Windows
{
    /// <summary>
    /// The usual button sets of a message dialog.
    /// </summary>
    public enum CommonButtonTypes
    {
        Close,
        YesNo,
        YesNoCancel
    }
}
