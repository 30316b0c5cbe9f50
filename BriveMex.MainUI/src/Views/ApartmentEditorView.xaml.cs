/*
 * Code-behind for the apartment editor view. It only builds the content declared in its XAML and
 * has no handlers, behaviors or data-context wiring of its own.
 */
#region
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BriveMex.CommonLib;
using Common.UITelerik.Classes;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.ViewModels;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridRow = System.Windows.Controls.DataGridRow;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;
using Telerik.Windows.Controls.GridView;
using MenuItemExtended = Common.UITelerik.Controls.MenuItemExtended;

#endregion
namespace BriveMex.MainUI.Views;
/// <summary>
/// Interaction logic for ApartmentEditorView.xaml
/// </summary>
public partial class ApartmentEditorView : UserControl
{
    public ApartmentEditorView()
    {
        // This must run first in the constructor, because it creates the named elements and hooks
        // up the event handlers declared in the XAML.
        InitializeComponent();
    }
}
