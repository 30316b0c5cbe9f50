/*
 * Code-behind for the selection editor dialog. On load it hands the view model a close callback
 * and waits for the first render before refreshing; the callback sets the host window's
 * DialogResult and closes it.
 */
using System.Windows;
using System.Windows.Media;
using Common.UI;
using Common.UITelerik.Classes;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views;
/// <summary>
/// Interaction logic for EditSelectionsView.xaml
/// </summary>
public partial class EditSelectionsView
{
    public EditSelectionsView()
    {
        InitializeComponent();
        Interaction.GetBehaviors(SelectionList).Add(new ContextMenuBehavior<EditSelectionPropertiesViewModel>());
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is EditSelectionsViewModel vm)
        {
            vm.DialogClosed = OnCloseDialog;
        }
        PresentationSource.FromVisual((Visual)sender).ContentRendered += PresentationSource_ContentRendered;
    }

    private async void PresentationSource_ContentRendered(object sender, System.EventArgs e)
    {
        ((PresentationSource)sender).ContentRendered -= PresentationSource_ContentRendered;
        // This runs once, because the handler removes itself above, so the refresh starts only
        // after the view has first rendered.
        await (DataContext as EditSelectionsViewModel).Refresh(false);
    }

    public void OnCloseDialog(bool result)
    {
        var win = this.ParentOfType<Window>();
        // This needs a hosting Window that was shown as a dialog, since WPF throws otherwise.
        win.DialogResult = result;
        win.Close();
    }
}
