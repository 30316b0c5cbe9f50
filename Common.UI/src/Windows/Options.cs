using System;

namespace Common.UI.Windows
{
    /// <summary>
    /// The buttons of a message dialog; combine them with |.
    /// </summary>
    [Flags]
    public enum Options
    {
        None = 0,
        Yes = 1,
        No = 2,
        YesToAll = 4,
        NoToAll = 8,
        Cancel = 16,
        Close = 32
    }
}
