using BriveMex.MainUI.Attached;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BriveMex.MainUI.Views;
/// <summary>
/// Interaction logic for OrderEditorView.xaml
/// </summary>
public partial class OrderEditorView
{
    #region Constructors
    /// <summary>
    /// Loads the XAML-defined content; the behavior runs the editor's LoadedCommand, which loads
    /// the order, each time the view is shown or gets another editor.
    /// </summary>
    public OrderEditorView()
    {
        InitializeComponent();
        Interaction.GetBehaviors(this).Add(new DataContextChangedBehavior());
    }
    #endregion
}
