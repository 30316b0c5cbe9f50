/*
 * Shows a grid of house, stair and floor rows whose apartment columns are built in code. Each new
 * DataContext is attached: the PropertyChanged subscription moves from the old view model to the
 * new one, and the columns are rebuilt at once. Later changes to Items queue another rebuild, and
 * cell selection is passed on to the view model.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ProjectApartmentsMainView.xaml
    /// </summary>
    public partial class ProjectApartmentsMainView : UserControl
    {
        private ProjectApartmentsMainViewModel _viewModel;

        public ProjectApartmentsMainView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => Attach(DataContext as ProjectApartmentsMainViewModel);
        }

        // The view model picks the editor from the selected cell's column (0 house, 1 stair, 2 floor, 3.. apartments).
        private void MainGrid_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
        {
            _viewModel?.MainGrid_SelectedCellsChanged(sender, e);
        }

        private void Attach(ProjectApartmentsMainViewModel viewModel)
        {
            // Unsubscribing stops a replaced view model from still rebuilding this view's columns.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel = viewModel;
            if (_viewModel != null)
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            BuildApartmentColumns();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An empty property name means every property changed. The rebuild is queued on the
            // dispatcher so it runs on the UI thread.
            if (e.PropertyName == nameof(ProjectApartmentsMainViewModel.Items) || string.IsNullOrEmpty(e.PropertyName))
                Dispatcher.BeginInvoke(new System.Action(BuildApartmentColumns));
        }

        // One column per apartment of the widest floor after the house, stair and floor columns.
        private void BuildApartmentColumns()
        {
            // The first three columns come from the XAML and are kept; only the generated ones are
            // removed.
            while (MainGrid.Columns.Count > 3)
                MainGrid.Columns.RemoveAt(MainGrid.Columns.Count - 1);
            var rows = _viewModel?.Items;
            // For rows holding 4, 6 and 5 apartments, 6 columns are made. In shorter rows the
            // bindings past the last apartment find no item, so those cells show nothing.
            int count = rows == null || rows.Count == 0 ? 0 : rows.Max(x => x.Apartments.Count);
            for (int i = 0; i < count; i++)
            {
                var text = new FrameworkElementFactory(typeof(TextBlock));
                // The path for column i reads like "Apartments[2].Name".
                text.SetBinding(TextBlock.TextProperty, new Binding($"{nameof(ProjectApartmentsRowViewModel.Apartments)}[{i}].Name"));
                // The cell background comes from the apartment's Status through
                // CollectionFillConverter.
                text.SetBinding(TextBlock.BackgroundProperty, new Binding($"{nameof(ProjectApartmentsRowViewModel.Apartments)}[{i}].Status") { Converter = new CollectionFillConverter() });
                MainGrid.Columns.Add(new GridViewDataColumn { IsReadOnly = true, Width = new GridViewLength(40.0), CellTemplate = new DataTemplate { VisualTree = text } });
            }
        }
    }
}
