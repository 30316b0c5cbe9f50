using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.UI.Collections;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// Interaction logic for ObjectSelectorGridView.xaml
    /// </summary>
    public partial class ObjectSelectorGridView : UserControl
    {
        /// <summary>
        /// Set while the code itself changes HeaderCheckBox, so its Checked/Unchecked handlers do
        /// not select all rows or clear the selection in response.
        /// </summary>
        private bool _ignoreEvents;
        private bool _shiftPressed;
        private GridViewCell _previousCell;

        public ObjectSelectorGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checking the header replaces the current selection with every row in the grid.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_ignoreEvents) return;

            RadGrid.SelectedItems.Clear();
            foreach (ObjectSelectorGridRow item in RadGrid.Items)
                RadGrid.SelectedItems.Add(item);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreEvents) return;

            RadGrid.SelectedItems.Clear();
        }

        private void Grid_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // mark added rows as selected
            foreach (ObjectSelectorGridRow addedRow in e.AddedItems)
            {
                addedRow.IsSelected = true;
            }

            // mark removed rows as unselected unless the grid still holds them
            foreach (ObjectSelectorGridRow removedRow in e.RemovedItems)
            {
                // A row removed from this change keeps IsSelected if the source's AllSelectedItems
                // still holds it. A null collection counts as "not held".
                // The deferred call from a shift-click carries no Source; the grid is the source.
                object source = e.Source ?? RadGrid;
                dynamic selectedItems = source.GetType().GetProperty("AllSelectedItems").GetValue(source, null);
                if (selectedItems?.Contains(removedRow) != true)
                    removedRow.IsSelected = false;
            }

            // Keeps the header box in step with the row count. With no rows, 0 equals 0, so an
            // unchecked header becomes checked.
            if (HeaderCheckBox.IsChecked == false && RadGrid.SelectedItems.Count == RadGrid.Items.Count)
            {
                _ignoreEvents = true;
                HeaderCheckBox.IsChecked = true;
                _ignoreEvents = false;
            }
            else if (RadGrid.SelectedItems.Count != RadGrid.Items.Count)
            {
                _ignoreEvents = true;
                HeaderCheckBox.IsChecked = false;
                _ignoreEvents = false;
            }
        }

        private void Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
                _shiftPressed = true;
        }

        private void Grid_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
                _shiftPressed = false;
        }

        /// <summary>
        /// CurrentCell is captured before the click moves it, so it marks the anchor end of a shift
        /// range.
        /// </summary>
        private void RadGrid_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _previousCell = RadGrid.CurrentCell;
        }

        private void Grid_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            // On shift-click, every row between the anchor row and the clicked row takes the
            // anchor row's selection state. For example, if row 7 is selected and row 3 is
            // clicked, rows 3 to 7 become selected. The grid's own change is then cancelled.
            if (_shiftPressed && RadGrid.CurrentCell != null && _previousCell != null)
            {
                var parrentRowItem = _previousCell.ParentRow;

                var parrentRow = (ObjectSelectorGridRow) parrentRowItem.DataContext;

                var startRow = RadGrid.Items.IndexOf(parrentRow);
                var endRow = RadGrid.Items.IndexOf((ObjectSelectorGridRow) RadGrid.CurrentCell.DataContext);

                List<object> addedItems = new List<object>();
                List<object> removedItems = new List<object>();

                var shouldSelect = parrentRowItem.IsSelected;

                for (int row = System.Math.Min(startRow, endRow); row <= System.Math.Max(startRow, endRow); row++)
                {
                    // A virtualized row has no container; its item is selected in the grid's list.
                    object item = RadGrid.Items[row];
                    GridViewRowItem rowItem = (GridViewRowItem) RadGrid.ItemContainerGenerator.ContainerFromIndex(row);
                    bool isSelected = rowItem?.IsSelected ?? RadGrid.SelectedItems.Contains(item);
                    if (isSelected != shouldSelect)
                    {
                        if (rowItem != null)
                            rowItem.IsSelected = shouldSelect;
                        else if (shouldSelect)
                            RadGrid.SelectedItems.Add(item);
                        else
                            RadGrid.SelectedItems.Remove(item);

                        if (shouldSelect)
                        {
                            addedItems.Add(item);
                        }
                        else
                        {
                            removedItems.Add(item);
                        }
                    }
                }

                // Runs after the current selection change completes, so rows changed here get
                // their IsSelected flag and header update through the normal handler.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Grid_SelectionChanged(sender, new SelectionChangeEventArgs(addedItems, removedItems));
                }));

                e.Cancel = true;
            }
        }
    }
}
