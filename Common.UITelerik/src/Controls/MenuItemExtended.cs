using Telerik.Windows.Controls;

namespace Common.UITelerik.Controls
{
    /// <summary>
    /// A menu item of the framework's context menus.
    /// </summary>
    public class MenuItemExtended : RadMenuItem
    {
    }
}
