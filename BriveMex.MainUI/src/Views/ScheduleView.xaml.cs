using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.UI.Helpers;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ScheduleView.xaml
    /// </summary>
    public partial class ScheduleView : UserControl
    {
        private ScheduleViewModel _viewModel;

        public ScheduleView()
        {
            InitializeComponent();
            // Runs the view model's LoadedCommand each time the view is shown or gets another view model.
            Interaction.GetBehaviors(this).Add(new DataContextChangedBehavior());
            DataContextChanged += (s, e) => Attach(DataContext as ScheduleViewModel);
        }

        private void Attach(ScheduleViewModel viewModel)
        {
            if (_viewModel != null)
                _viewModel.DataChanged -= ViewModel_DataChanged;
            _viewModel = viewModel;
            if (_viewModel != null)
                _viewModel.DataChanged += ViewModel_DataChanged;
            BuildApartmentColumns(_viewModel?.Items);
        }

        // The rows are made on a worker thread; the columns are built on the view's.
        private void ViewModel_DataChanged(object sender, EventArgs<List<ScheduleRowViewModel>> e)
        {
            Dispatcher.BeginInvoke(new Action(() => BuildApartmentColumns(e.Parameter)));
        }

        // After the order and design columns, one column per apartment place of each house (every row
        // holds as many cells of a house as the fullest row, the others padded with hidden cells).
        private void BuildApartmentColumns(List<ScheduleRowViewModel> rows)
        {
            while (MainGrid.Columns.Count > 2)
                MainGrid.Columns.RemoveAt(MainGrid.Columns.Count - 1);
            if (rows == null || rows.Count == 0)
                return;
            foreach (var houseId in rows[0].HouseGroups.Keys.OrderBy(x => x))
            {
                // A house's real cells come before its padding, so a row's first cell names the house.
                var house = rows.Select(x => x.HouseGroups[houseId][0].Entity).FirstOrDefault(x => x != null)?.Apartment.House.Name;
                for (int i = 0; i < rows[0].HouseGroups[houseId].Count; i++)
                {
                    var cell = new FrameworkElementFactory(typeof(ContentPresenter));
                    cell.SetBinding(ContentPresenter.ContentProperty, new Binding($"{nameof(ScheduleRowViewModel.HouseGroups)}[{houseId}][{i}]"));
                    cell.SetValue(ContentPresenter.ContentTemplateProperty, Resources["ApartmentCellTemplate"]);
                    MainGrid.Columns.Add(new GridViewColumn { Header = i == 0 ? house : null, CellTemplate = new DataTemplate { VisualTree = cell } });
                }
            }
        }
    }
}
