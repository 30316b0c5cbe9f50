/*
 * Binds the TextBox inside ControlContainer to the view model's object at the path the view model
 * names.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// Interaction logic for ValueSelectorView.xaml
    /// </summary>
    public partial class ValueSelectorView : UserControl
    {
        public ValueSelectorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The DataContext must be a ValueSelectorViewModel and the content a TextBox, or the casts
        /// throw.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = (ValueSelectorViewModel) this.DataContext;
            var binding = new Binding(String.Format("{0}", vm.BindingPath))
            {
                Source = vm.Object
            };
            ((TextBox)ControlContainer.Content).SetBinding(TextBox.TextProperty, binding);
        }
    }
}
