/*
 * A DataGrid that appends generated columns, described by CustomColumns, after its XAML-declared
 * columns. It also keeps the grid's selection and a bindable AllSelectedItems list in step in both
 * directions. On Loaded it records how many static columns exist, builds the custom columns and
 * copies the listed items into the selection. Selection changes flow out through
 * UpdateAllSelectedItems, and changes to an observable AllSelectedItems flow back in through
 * UpdateSelectedItems. OnItemsChanged keeps aside listed items that are no longer rows, so their
 * deselection does not drop them from the list. A class-wide cell handler lets one click toggle a
 * checkbox in a cell.
 */
using Common.UI.Collections;
using Common.UI.Converters;
using Common.UI.Helpers;
using ZALRIRO.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
namespace Common.UI
{
    public class CustomDataGrid : DataGrid
    {


        #region Static fields

        /// <summary>
        /// -1 means the count is not yet recorded. The first Loaded sets it to Columns.Count.
        /// ReCreateColumns treats every column at or past this index as generated: with 3 XAML
        /// columns and 2 custom ones, indices 3 and 4 are removed when CustomColumns becomes null.
        /// </summary>
        private int _staticColumnCount = -1;
        #endregion

        #region Backup 

        /// <summary>
        /// Written by OnItemsChanged and read by UpdateAllSelectedItems. Removed items found here
        /// stay in AllSelectedItems.
        /// </summary>
        private List<object> _selectedItemsBackup;
        #endregion

        #region Dependency properties

        public static readonly DependencyProperty CustomColumnsProperty;
        public static readonly DependencyProperty CustomFieldValuesPathProperty;
        public static readonly DependencyProperty CustomFieldDisplayMembersPathProperty;
        public static readonly DependencyProperty OkImageSourceProperty;
        public static readonly DependencyProperty AllSelectedItemsProperty;
        public static readonly DependencyProperty CustomColumnCellStyleProperty;
        public static readonly DependencyProperty CustomColumnElementStyleProperty;
        #endregion

        #region Constructor

        /// <summary>
        /// Hooks Loaded, which builds the columns and restores the selection, and SelectionChanged,
        /// which mirrors the selection into AllSelectedItems.
        /// </summary>
        public CustomDataGrid()
        {
            _selectedItemsBackup = new List<object>();

            Loaded += DataGrid_Loaded;
            SelectionChanged += UpdateAllSelectedItems;
        }
        /// <summary>
        /// A change to any column parameter rebuilds the columns through ParametersChanged.
        /// AllSelectedItems binds two-way by default, so a list that the grid creates itself flows
        /// back to the bound source. The cell handler is registered once for every DataGridCell,
        /// and OnPreviewMouseLeftButtonDown then ignores cells outside a CustomDataGrid.
        /// </summary>
        static CustomDataGrid()
        {
            CustomColumnsProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(ParametersChanged)), "CustomColumnsProperty");
            CustomFieldValuesPathProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(ParametersChanged)), "CustomFieldValuesPathProperty");
            CustomFieldDisplayMembersPathProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(ParametersChanged)), "CustomFieldDisplayMembersPathProperty");
            OkImageSourceProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(ParametersChanged)), "OkImageSourceProperty");
            AllSelectedItemsProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(AllSelectedItemsSourceChanged)) { BindsTwoWayByDefault = true },
                "AllSelectedItemsProperty");

            CustomColumnCellStyleProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(ParametersChanged)), "CustomColumnCellStyleProperty");

            CustomColumnElementStyleProperty = UIHelper.RegisterDependencyProperty(new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(ParametersChanged)), "CustomColumnElementStyleProperty");

            EventManager.RegisterClassHandler(typeof(DataGridCell), PreviewMouseLeftButtonDownEvent, new RoutedEventHandler(OnPreviewMouseLeftButtonDown));
        }
        /// <summary>
        /// Finalizers run on the finalizer thread, so detaching the handlers is queued to the
        /// application dispatcher. It is skipped when no Application exists.
        /// </summary>
        ~CustomDataGrid()
        {
            var app = Application.Current;
            if (app == null)
            {
                return;
            }

            app.Dispatcher.BeginInvoke((Action)(() =>
            {
                Loaded -= DataGrid_Loaded;
                SelectionChanged -= UpdateAllSelectedItems;
            }), new object[0]);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each descriptor yields one generated column, and its position in this sequence is the
        /// index used in that column's binding paths.
        /// </summary>
        public IEnumerable<DataGridCustomColumn> CustomColumns
        {
            get { return (IEnumerable<DataGridCustomColumn>)GetValue(CustomColumnsProperty); }
            set { SetValue(CustomColumnsProperty, value); }
        }
        /// <summary>
        /// Prefix of the value binding path. "Fields" with a descriptor at index 2 gives
        /// "Fields[2]".
        /// </summary>
        public string CustomFieldValuesPath
        {
            get { return (string)GetValue(CustomFieldValuesPathProperty); }
            set { SetValue(CustomFieldValuesPathProperty, value); }
        }

        /// <summary>
        /// Prefix of the display-member path, indexed the same way as CustomFieldValuesPath, and
        /// used only for descriptors with HasDisplayMember.
        /// </summary>
        public string CustomFieldDisplayMembersPath
        {
            get
            {
                return (string)GetValue(CustomFieldDisplayMembersPathProperty);
            }
            set
            {
                SetValue(CustomFieldDisplayMembersPathProperty, value);
            }
        }

        public ImageSource OkImageSource
        {
            get { return (ImageSource)GetValue(OkImageSourceProperty); }
            set { SetValue(OkImageSourceProperty, value); }
        }

        /// <summary>
        /// When no list is bound, the first selection change creates an ObservableCollectionEx and
        /// stores it here.
        /// </summary>
        public IList AllSelectedItems
        {
            get { return (IList)GetValue(AllSelectedItemsProperty); }
            set { SetValue(AllSelectedItemsProperty, value); }
        }

        public Style CustomColumnCellStyle
        {
            get
            {
                return (Style)GetValue(CustomColumnCellStyleProperty);
            }
            set
            {
                SetValue(CustomColumnCellStyleProperty, value); ;
            }
        }

        public Style CustomColumnElementStyle
        {
            get
            {
                return (Style)GetValue(CustomColumnElementStyleProperty);
            }
            set
            {
                SetValue(CustomColumnElementStyleProperty, value);
            }
        }
        #endregion

        #region Property changed events

        /// <summary>
        /// Loaded can fire more than once. The -1 check keeps the first count, so generated columns
        /// are never counted as static. ReCreateColumns returns early while the grid is not loaded,
        /// so parameter changes made before loading take effect here.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (_staticColumnCount == -1)
                _staticColumnCount = Columns.Count;

            if (CustomColumns != null)
                ReCreateColumns();

            DataGrid_DataLoaded(sender, e);
        }
        /// <summary>
        /// Runs only when the grid has nothing selected and the list has items, so it never
        /// overrides a selection the grid already holds.
        /// </summary>
        private void DataGrid_DataLoaded(object sender, RoutedEventArgs e)
        {
            if (SelectedItems.Count == 0 && AllSelectedItems != null && AllSelectedItems.Count > 0)
            {
                UpdateSelectedItems();
            }
        }
        private static void AllSelectedItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomDataGrid dataGrid = d as CustomDataGrid;
            if (dataGrid != null)
                dataGrid.AllSelectedItemsChanged();
        }

        private void AllSelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateSelectedItems();
        }
        /// <summary>
        /// Only a list that raises CollectionChanged is followed for later edits. Any other list is
        /// read only on Loaded.
        /// </summary>
        public void AllSelectedItemsChanged()
        {
            if (AllSelectedItems is INotifyCollectionChanged)
            {
                _observableCollection = (INotifyCollectionChanged)AllSelectedItems;
                _observableCollection.CollectionChanged += AllSelectedItems_CollectionChanged;
            }
        }

        /// <summary>
        /// Requires a non-null AllSelectedItems. In Extended mode it first adds listed items that
        /// are rows, then removes selected items that are not listed. The removal walks backwards
        /// so RemoveAt does not shift indices still to be visited. With list [A, B], selection [B,
        /// C] and A a row, the selection ends as [B, A]. In other modes it selects the first listed
        /// item if it is a row, and otherwise clears the selection.
        /// </summary>
        void UpdateSelectedItems()
        {
            if (SelectionMode == DataGridSelectionMode.Extended)
            {
                foreach (object item in AllSelectedItems)
                {
                    if (!SelectedItems.Contains(item) && Items.Contains(item))
                        SelectedItems.Add(item);
                }

                for (int i = SelectedItems.Count - 1; i >= 0; i--)
                {
                    object item = SelectedItems[i];
                    if (!AllSelectedItems.Contains(item))
                        SelectedItems.RemoveAt(i);
                }
            }
            else
            {
                if (AllSelectedItems.Count > 0 && Items.Contains(AllSelectedItems[0]))
                    SelectedItem = AllSelectedItems[0];
                else SelectedItem = null;
            }
        }

        /// <summary>
        /// Before the grid drops rows (a filter, a removal), the listed items that are no longer
        /// rows are kept aside, so the deselection the grid then raises for them does not take them
        /// out of AllSelectedItems.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // The snapshot is taken before base processing, so it sees the Items state as of this
            // notification, before the grid raises the resulting deselections.
            _selectedItemsBackup = AllSelectedItems == null
                ? new List<object>()
                : AllSelectedItems.Cast<object>().Where(x => !Items.Contains(x)).ToList();
            base.OnItemsChanged(e);
        }

        INotifyCollectionChanged _observableCollection;
        /// <summary>
        /// Added items are kept only if they are current rows. Removed items that appear in
        /// _selectedItemsBackup are dropped from the removal list. If a filter hides listed item A,
        /// the backup holds A, the grid reports A as removed, and A stays in AllSelectedItems.
        /// </summary>
        void UpdateAllSelectedItems(object sender, SelectionChangedEventArgs e)
        {
            List<object> items = e.AddedItems.Cast<object>().Where((x) => { return Items.Contains(x); }).ToList();
            List<object> deletedItems = e.RemovedItems.Cast<object>().ToList();
            deletedItems.RemoveAll((x) => { return _selectedItemsBackup.Contains(x); });

            if (AllSelectedItems == null)
                AllSelectedItems = new ObservableCollectionEx<object>();

            if (AllSelectedItems is IRangeCollection)
            {
                IRangeCollection rangeCollection = AllSelectedItems as IRangeCollection;
                // Items already in the list are skipped, so selection changes raised by
                // UpdateSelectedItems while it walks the list do not add them again.
                items.RemoveAll((x) => { return AllSelectedItems.Contains(x); });
                // A range collection gets a single batched call: AddRemoveRange when there are
                // both removals and additions, otherwise one RemoveRange and/or one AddRange.
                if (deletedItems.Count > 0 && items.Count > 0)
                    rangeCollection.AddRemoveRange(deletedItems, items);
                else
                {
                    if (deletedItems.Count > 0)
                        rangeCollection.RemoveRange(deletedItems);
                    if (items.Count > 0)
                        rangeCollection.AddRange(items);
                }
            }
            else
            {
                // A plain IList is edited item by item. Removals come first, and additions skip
                // items already present so the list holds no duplicates.
                foreach (object item in deletedItems)
                    AllSelectedItems.Remove(item);

                foreach (object item in items)
                    if (!AllSelectedItems.Contains(item))
                        AllSelectedItems.Add(item);
            }
        }
        private static void ParametersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomDataGrid)d).ReCreateColumns();
        }
        /// <summary>
        /// Does nothing until the grid is loaded. When CustomColumns is cleared after the static
        /// count is known, every column past the static ones is removed. When CustomColumns is set,
        /// existing columns stay, and only descriptors whose header text is not already present are
        /// added.
        /// </summary>
        private void ReCreateColumns()
        {
            if (!IsLoaded)
                return;
            if (_staticColumnCount >= 0 && CustomColumns == null)
            {
                // Remove any columns beyond the static (user XAML defined) columns
                for (int i = Columns.Count - 1; _staticColumnCount <= i; i--)
                    Columns.RemoveAt(i);
            }

            if (CustomColumns != null)
            {
                int idx = 0;
                foreach (DataGridCustomColumn column in CustomColumns)
                {
                    // CustomFieldValuesPath "Fields", idx 1 and ValuePath "Value" give
                    // "Fields[1].Value". Without a ValuePath the path is just "Fields[1]".
                    string path = string.Format("{0}[{1}]", CustomFieldValuesPath, idx);
                    if (column.ValuePath != null)
                        path += "." + column.ValuePath;

                    DataGridColumn newColumn = null;
                    // String descriptors get a text column with a direct binding. Every other type
                    // gets a template column, which gets a cell template below only for bool or
                    // display-member descriptors.
                    if (column.Type == typeof(string))
                    {
                        newColumn = new DataGridTextColumn();
                    }
                    else
                    {
                        newColumn = new DataGridTemplateColumn();
                    }
                    // Runs before the filter field, cell style and binding are assigned, so any of
                    // those that it sets are overwritten by the lines below.
                    column.AlterColumn(newColumn);
                    // The filter field is the same path as the cell binding, so filtering reads
                    // the value the cell shows.
                    FilteringDataGrid.SetFilterField(newColumn, path);
                    newColumn.CellStyle = CustomColumnCellStyle;
                    DataGridBoundColumn newBoundColumn = newColumn as DataGridBoundColumn;
                    if (newBoundColumn != null)
                    {
                        newBoundColumn.Binding = new Binding(path);
                        newBoundColumn.ElementStyle = CustomColumnElementStyle;
                    }
                    else
                    {
                        DataGridTemplateColumn newTemplatecolumn = newColumn as DataGridTemplateColumn;
                        if (newTemplatecolumn != null)
                        {
                            // A bool value is shown as text through BooleanToDoneMarkConverter.
                            // The template is sealed before it is assigned to the column.
                            if (column.Type == typeof(bool))
                            {
                                Binding myBinding = new Binding(path);
                                myBinding.Converter = new BooleanToDoneMarkConverter();
                                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
                                factory.SetBinding(TextBlock.TextProperty, myBinding);
                                DataTemplate dt = new DataTemplate() { VisualTree = factory };
                                dt.Seal();
                                newTemplatecolumn.CellTemplate = dt;
                            }

                            // Assigned after the bool template, so a bool descriptor that also has
                            // a display member ends up showing the display member.
                            if (column.HasDisplayMember)
                            {
                                string subPath = string.Format("{0}[{1}]", CustomFieldDisplayMembersPath, idx);
                                if (column.DisplayMemberPath != null)
                                    subPath += "." + column.DisplayMemberPath;
                                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
                                factory.SetBinding(TextBlock.TextProperty, new Binding(subPath));
                                DataTemplate dt = new DataTemplate() { VisualTree = factory };
                                dt.Seal();
                                newTemplatecolumn.CellTemplate = dt;
                            }
                        }
                    }


                    // Columns whose header text already exists are skipped. idx advances for every
                    // custom column, so a path index is the column's position in CustomColumns.
                    if (!Columns.Any(x => x.Header?.ToString() == newColumn.Header?.ToString())) // Prevent dubling columns 
                    {
                        Columns.Add(newColumn);
                    }
                    idx++;
                }
            }
            DataGridEx.ColumnsChangedExternally(this);
            InvalidateVisual();
        }
        /// <summary>
        /// Toggles a checkbox on the first click, without first entering edit mode. It acts only
        /// for a writable, non-editing cell whose first CheckBox descendant is enabled and visible,
        /// when the press falls inside that checkbox's bounds and the cell belongs to a
        /// CustomDataGrid. Focus and the current cell move to that cell before the toggle. Marking
        /// the event handled keeps the grid's own press handling from running.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                var control = FindFirstControlInChildren(cell, "CheckBox");
                if (control != null)
                {
                    var checkBox = (CheckBox)control;
                    if (!checkBox.IsEnabled)
                        return;
                    Rect bounds = new Rect(0, 0, checkBox.ActualWidth, checkBox.ActualHeight);
                    Point position = ((MouseEventArgs)e).GetPosition(checkBox);
                    if (bounds.Contains(position) && checkBox.Visibility == Visibility.Visible)
                    {
                        var dataGrid = UIHelper.TryFindParent<CustomDataGrid>(cell);
                        if (dataGrid != null)
                        {
                            dataGrid.Focus();
                            dataGrid.CurrentCell = new DataGridCellInfo(cell); ;
                            checkBox.Focus();

                            // A three-state box at null goes to false. Otherwise null stays null
                            // and true and false swap, and the binding source is updated at once
                            // instead of waiting for the edit to commit.
                            if (checkBox.IsThreeState && checkBox.IsChecked == null)
                                checkBox.IsChecked = false;
                            else
                            {
                                checkBox.IsChecked = checkBox.IsChecked == null ? (bool?)null : !checkBox.IsChecked;
                                var expression = checkBox.GetBindingExpression(ToggleButton.IsCheckedProperty);
                                if (expression != null)
                                    expression.UpdateSource();
                            }
                            e.Handled = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Searches to any depth for first control matching controlType in children. Example Usage:
        /// Popup popup = CustomDataGrid.FindFirstControlInChildren(VisualContenPresenter, "Popup") as Popup;
        /// </summary>
        /// <param name="obj">Root search DependencyObject</param>
        /// <param name="controlType">string type, e.g. "Popup", "TextBox"</param>
        /// <returns>matching type instance, else null. If no match, or if obj is null, returns null</returns>
        public static DependencyObject FindFirstControlInChildren(DependencyObject obj, string controlType)
        {

            // Returns the first match in pre-order, so the root itself is checked before any of
            // its descendants.
            if (obj == null) return null;

            var desiredControl = FindInVisualTreeDown(obj, controlType);
            if (desiredControl.Count() == 0) return null;

            return desiredControl.First();
        }
        /// <summary>
        /// Searches to any depth from root DependencyObject, returns all instances of objects that
        /// derive from the specified string of type base class (ie "ContentPresenter" or from the specified object class)
        /// </summary>
        /// <param name="obj">root DependencyObject</param>
        /// <param name="type">string type, e.g. "Popup", "TextBox"</param>
        /// <returns>list of descendent control types. If none, list will have count 0.</returns>
        public static IEnumerable<DependencyObject> FindInVisualTreeDown(DependencyObject obj, string type)
        {
            if (obj != null)
            {
                // Matches by the end of the full type name: "CheckBox" matches
                // System.Windows.Controls.CheckBox and any other type whose name ends in CheckBox.
                // The walk is depth-first and yields each node before its children.
                if (obj.GetType().ToString().EndsWith(type))
                {
                    yield return obj;
                }
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    foreach (DependencyObject child in FindInVisualTreeDown(VisualTreeHelper.GetChild(obj, i), type))
                    {
                        if (child != null)
                        {
                            yield return child;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
