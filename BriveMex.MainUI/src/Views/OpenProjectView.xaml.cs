using System.Windows;
using System.Windows.Controls;

namespace BriveMex.MainUI.Views;

/// <summary>
/// Interaction logic for OpenProjectView.xaml
/// </summary>
public partial class OpenProjectView : UserControl
{
    /// <summary>
    /// Only loads the XAML-defined content. There is no code-behind logic.
    /// </summary>
    public OpenProjectView()
    {
        InitializeComponent();
    }
}
