/*
 * Code-behind for a hierarchical RadGridView. It expands every hierarchy item once data loads, and
 * it binds each nested detail grid's column widths to the matching parent grid columns so the
 * nested rows line up under the parent. It also stops bring-into-view requests from propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;
using BriveMex.MainUI.Converters;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for EditStylesPropertiesView.xaml
    /// </summary>
    public partial class EditStylesPropertiesView : UserControl
    {
        public EditStylesPropertiesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Expansion runs each time the grid raises DataLoaded, so reloaded data is shown expanded
        /// again.
        /// </summary>
        private void RadGridView_DataLoaded(object sender, EventArgs e)
        {
            ((RadGridView)sender).ExpandAllHierarchyItems();
        }


        private void RadGridViewDetails_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = (RadGridView)sender;

            // The first detail column follows the parent's first column width, passed through
            // AddNumberConverter with parameter 28.
            Binding binding = new Binding("ActualWidth");
            binding.Source = ((GridViewRowItem)grid.ParentRow).GridViewDataControl.Columns[0];
            binding.Converter = new AddNumberConverter();
            binding.ConverterParameter = 28;
            grid.Columns[0].SetBinding(GridViewColumn.WidthProperty, binding);

            // Columns from index 1 copy the parent's ActualWidth unchanged; the parent grid needs
            // at least as many columns as this detail grid.
            for (int i = 1; i < grid.Columns.Count; i++)
            {
                binding = new Binding("ActualWidth");
                binding.Source = ((GridViewRowItem)grid.ParentRow).GridViewDataControl.Columns[i];
                grid.Columns[i].SetBinding(GridViewColumn.WidthProperty, binding);
            }
        }

        private void RadGridView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling this bubbling routed event keeps ancestor scroll viewers from scrolling to
            // whichever element asked to be brought into view.
            e.Handled = true;
        }
    }
}
