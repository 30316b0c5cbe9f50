/*
 * Code-behind for the new-style dialog. Once loaded, it listens to the view model's DialogClosed
 * event and closes the hosting RadWindow, using the event's Parameter as DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.UI.Helpers;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views;
/// <summary>    
/// Interaction logic for NewStyleView.xaml    
/// </summary>    
public partial class NewStyleView : UserControl
{
    public NewStyleView()
    {
        InitializeComponent();
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is NewStyleViewModel vm)
        {
            // The subscription is weak, so the view model's event does not keep this view alive.
            WeakEventManager<NewStyleViewModel, EventArgs<bool>>.AddHandler(vm, nameof(vm.DialogClosed), OnCloseDialog);
        }
    }
    public void OnCloseDialog(object sender, EventArgs<bool> e)
    {
        var win = this.ParentOfType<RadWindow>();
        win.DialogResult = e.Parameter;
        win.Close();
    }
}
