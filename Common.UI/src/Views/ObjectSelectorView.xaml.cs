using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.UI.ViewModels;

namespace Common.UI.Views
{
    /// <summary>
    /// The view of ObjectSelectorViewModel: its columns are made from the view model's column
    /// descriptions; a double click on a row accepts the selection.
    /// </summary>
    public partial class ObjectSelectorView : UserControl
    {
        public ObjectSelectorView()
        {
            InitializeComponent();
            DataContextChanged += ObjectSelectorView_DataContextChanged;
        }

        private void ObjectSelectorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Grid.Columns.Clear();
            if (!(DataContext is ObjectSelectorViewModel vm))
                return;
            Grid.SelectionMode = vm.AllowMultipleSelection ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
            Grid.CanUserResizeColumns = vm.CanUserResize;
            foreach (var column in vm.Columns)
                Grid.Columns.Add(column.CreateColumn(vm.ReadOnly));
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as ObjectSelectorViewModel)?.Accept();
        }
    }
}
