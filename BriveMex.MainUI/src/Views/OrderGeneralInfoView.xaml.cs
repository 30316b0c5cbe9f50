using System.Windows;
using System.Windows.Controls;

namespace BriveMex.MainUI.Views;

/// <summary>    
/// Interaction logic for OrderGeneralInfoView.xaml    
/// </summary>    
public partial class OrderGeneralInfoView : UserControl
{
    /// <summary>
    /// Only loads the XAML-defined content. There is no code-behind logic.
    /// </summary>
    public OrderGeneralInfoView()
    {
        InitializeComponent();
    }

}
