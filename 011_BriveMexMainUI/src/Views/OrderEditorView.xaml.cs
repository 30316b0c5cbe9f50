using BriveMex.MainUI.Attached;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views;
/// <summary>
/// Interaction logic for OrderEditorView.xaml
/// </summary>
public partial class OrderEditorView
{
    #region Constructors
    /// <summary>
    /// Only loads the XAML-defined content. There is no code-behind logic.
    /// </summary>
    public OrderEditorView()
    {
        InitializeComponent();
    }
    #endregion
}
