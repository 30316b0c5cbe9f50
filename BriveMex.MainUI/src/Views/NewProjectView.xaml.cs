/*
 * Code-behind for the new-project view; it only builds its XAML-declared content and has no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace BriveMex.MainUI.Views;

/// <summary>
/// Interaction logic for NewProjectView.xaml
/// </summary>
public partial class NewProjectView : UserControl
{
    #region Constructors

    public NewProjectView()
    {
        InitializeComponent();
    }

    #endregion    
}
