/*
 * Code-behind for the new-order dialog. On load it gives the view model two callbacks, and each
 * one closes the hosting RadWindow, with DialogResult true once an order is created and false on
 * cancel.
 */
using BriveMex.MainUI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Common.UITelerik.Classes;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views;

/// <summary>
/// Interaction logic for NewOrderView.xaml
/// </summary>
public partial class NewOrderView : UserControl
{
    #region Constructors

    public NewOrderView()
    {
        InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is NewOrderViewModel vm)
        {
            vm.OrderCreatedCallback = OrderCreated;
            vm.OperationCancelledCallback = Cancelled;
        }
    }

    /// <summary>
    /// The version id is not used; only the outcome reaches the window.
    /// </summary>
    public void OrderCreated(int versionId)
    {
        var win = this.ParentOfType<RadWindow>();
        win.DialogResult = true;
        win.Close();
    }
    public void Cancelled()
    {
        var win = this.ParentOfType<RadWindow>();
        win.DialogResult = false;
        win.Close();
    }
    #endregion
}
