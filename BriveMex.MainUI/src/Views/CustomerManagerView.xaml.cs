using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CustomerManagerView.xaml
    /// </summary>
    public partial class CustomerManagerView : UserControl
    {
        public CustomerManagerView()
        {
            InitializeComponent();
            // Runs the view model's LoadedCommand each time the view is shown or gets another view model.
            Interaction.GetBehaviors(this).Add(new DataContextChangedBehavior());
        }
    }
}
