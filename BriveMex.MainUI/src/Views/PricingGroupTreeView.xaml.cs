using System.Windows;
using System.Windows.Controls;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for PricingGroupTreeView.xaml
    /// </summary>
    public partial class PricingGroupTreeView : UserControl
    {
        public PricingGroupTreeView()
        {
            InitializeComponent();
        }

        // A tree view's SelectedItem can't be bound, so the selection is handed to the view model here.
        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is PricingGroupTreeViewModel vm)
                vm.SelectedItem = e.NewValue as PricingGroupCategoryViewModel;
        }
    }
}
