using BriveMex.CommonLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.UI;
using Common.UITelerik.Classes;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views;
/// <summary>
/// Interaction logic for DesignManagerView.xaml
/// </summary>
public partial class DesignManagerView : UserControl
{
    public DesignManagerView()
    {
        InitializeComponent();
        // Rows of this grid are DesignViewModel items, so the context menu behavior is typed to
        // them.
        Interaction.GetBehaviors(this.Grid).Add(new ContextMenuBehavior<DesignViewModel>());
    }

    /// <summary>
    /// A double-click with another button reports the left button as released. It is marked handled
    /// and goes no further, so only a left double-click edits a design.
    /// </summary>
    private void RadGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Released)
        {
            e.Handled = true; 
            return;
        }

        var datacontext = DataContext as DesignManagerViewModel;
        if (datacontext != null)
        {
            UIHelper.HandleDoubleClick(e, datacontext.EditDesign_Executed);
        }

    }

    /// <summary>
    /// Only drops that carry the FileDrop format are handled. Any other drop is ignored, and the
    /// names are passed to ImportRomFiles as they arrive.
    /// </summary>
    private void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            ((DesignManagerViewModel)DataContext).ImportRomFiles(files);
        }
    }
}
