using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using BriveMex.MainUI.ViewModels;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for DesignView.xaml
    /// </summary>
    public partial class DesignView : UserControl
    {
        public DesignView()
        {
            InitializeComponent();
            // Runs the view model's LoadedCommand each time the view is shown or gets another view model.
            Interaction.GetBehaviors(this).Add(new DataContextChangedBehavior());
        }

        private void RadAutoCompleteBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Tab commits the typed text as a tag, even if it matches no suggestion.
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                var autocomplete = (RadAutoCompleteBox)sender;
                var searchTextSource = autocomplete.SearchText;
                // Null or empty search text adds nothing.
                if (!string.IsNullOrEmpty(searchTextSource))
                {
                    var vm = (DesignViewModel)autocomplete.DataContext;
                    vm.AddTag(searchTextSource);
                }
            }
        }
    }
}
