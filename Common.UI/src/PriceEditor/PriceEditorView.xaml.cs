/*
 * Builds a price grid's columns in code from the view model's column descriptions each time the
 * DataContext changes. Each description becomes a template column with either a checkbox cell or a
 * ContentPresenter cell whose template comes from resources. The description is attached to its
 * column, so later visibility changes flow back into it. Edit handlers cancel edits that the row
 * reports as not allowed, and a key that types a value starts an edit after storing its character
 * in a text buffer. Converters format doubles as text, shade negative text and turn hierarchy
 * levels into indentation widths.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Common.UI.Controls;
using Common.UI.Helpers;
using Common.Utils.Pricing;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;

namespace Common.UI.PriceEditor
{
    /// <summary>
    /// Interaction logic for PriceEditorView.xaml
    /// </summary>
    public partial class PriceEditorView : UserControl
    {
        /// <summary>
        /// Attached property that holds the description behind each generated column;
        /// NewColumn_VisibilityChanged reads it back.
        /// </summary>
        public static readonly DependencyProperty ColumnDescriptionProperty = DependencyProperty.RegisterAttached(
            "ColumnDescription", typeof (ColumnDescription), typeof (DataGridColumn),
            new UIPropertyMetadata(null));

        /// <summary>
        /// When true, ending a cell edit also commits the whole row; see DataGrid_CellEditEnding.
        /// </summary>
        public static readonly DependencyProperty CommitRowOnCellEditProperty = DependencyProperty.Register(
            "CommitRowOnCellEdit", typeof(bool), typeof(PriceEditorView), new UIPropertyMetadata(false));

        /// <summary>
        /// Picks a highlight brush for text that parses as a negative number and the default brush
        /// for any other text; values that are not strings leave the target unchanged.
        /// </summary>
        protected class NegativeTextToBrushConverter : IValueConverter
        {
            private readonly Brush _defaultBrush;
            private static readonly Brush s_negativeValueBrush = new SolidColorBrush(Color.FromArgb((255), (255), (204), (204)));

            public NegativeTextToBrushConverter(Brush defaultBrush)
            {
                _defaultBrush = defaultBrush;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var stringValue = value as string;

                // Binding.DoNothing keeps the target's current value when the input is not a
                // string.
                return stringValue != null ? GetNegativeOrDefaultBrush(stringValue, _defaultBrush) : Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }

            private Brush GetNegativeOrDefaultBrush(string value, Brush defaultBrush)
            {
                // Parses with the current culture and NumberStyles.Any; text that fails to parse,
                // or that parses to zero or more, gets the default brush.
                if (double.TryParse(value.RemoveAllButNumbersAndDash(),
                    System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.CurrentCulture,
                    out var parsedValue)
                    && parsedValue < 0)
                    return s_negativeValueBrush;
                return defaultBrush;
            }
        }

        /// <summary>
        /// Re-entrancy guard set while DataGrid_CellEditEnding commits the row, because that commit
        /// can raise CellEditEnding again.
        /// </summary>
        private bool _isManualCommit = false;

        public PriceEditorView()
        {
            InitializeComponent();
            // Columns are rebuilt on each DataContext change rather than once here.
            DataContextChanged += PriceEditor_DataContextChanged;
        }

        private void PriceEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing first means that a context which is not a PriceEditorViewModel leaves the
            // grid with no columns.
            DataGrid.Columns.Clear();
            var vm = DataContext as PriceEditorViewModel;
            if (vm != null)
            {
                DataGrid.SetValue(DataGridEx.CanUserHideColumnsProperty, vm.CanUserHideColumns);
                foreach (var column in vm.Columns)
                {
                    var generatedColumn = GenerateColumn(column);
                    generatedColumn.Header = column.Header;
                    DataGrid.Columns.Add(generatedColumn);
                    DataGridEx.SetIsColumnHidable(generatedColumn, column.Hidable);
                    Generic.SetUid(generatedColumn, column.PropertyPath);
                }
            }
            // Runs even when no columns were added, so DataGridEx also sees a cleared grid.
            DataGridEx.ColumnsChangedExternally(DataGrid);
            DataGrid.InvalidateVisual();
        }

        public bool CommitRowOnCellEdit
        {
            get { return (bool)GetValue(CommitRowOnCellEditProperty); }
            set { SetValue(CommitRowOnCellEditProperty, value); }
        }

        #region Events

        /// <summary>
        /// Decides whether an edit may start. Items that are not IPriceRow pass through, and rows
        /// that are not editable cancel. For template columns, a TextBlock in the cell supplies the
        /// IPriceCellValue and its binding, and a bound column's own binding replaces that binding.
        /// A read-only cell value cancels. An editable one lets the edit proceed at once. With no
        /// cell value, the row's IsPropertyEditable on the binding path decides.
        /// </summary>
        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var dataGrid = sender as System.Windows.Controls.DataGrid;
            var row = e.Row.Item as IPriceRow;
            if (row == null)
                return;

            IPriceCellValue cellValue = null;
            if (!row.IsEditable)
            {
                e.Cancel = true;
                // Clears the character stored by DataGridCell_PreviewKeyDown, since no edit will
                // open.
                this._textBuffer = "";
                return;
            }

            Binding editBinding1 = null;

            if ((e.Column is System.Windows.Controls.DataGridTemplateColumn) && dataGrid != null)
            {
                // Finds the cell by the column's position in DataGrid.Columns, then takes a
                // TextBlock inside it; that TextBlock's DataContext is the cell value the template
                // shows.
                var cellsPresenter = UIHelper.FindChild<DataGridCellsPresenter>(e.Row, null);
                var cellContainer = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(dataGrid.Columns.IndexOf(e.Column));
                if (cellContainer != null)
                {
                    var textBlock = UIHelper.FindChild<TextBlock>(cellContainer, null);
                    if (textBlock != null)
                    {
                        cellValue = textBlock.DataContext as IPriceCellValue;
                        editBinding1 = BindingOperations.GetBinding(textBlock, TextBlock.TextProperty);
                    }
                }
            }

            // A bound column's Binding replaces any binding found through a TextBlock above.
            var column = e.Column as DataGridBoundColumn;
            if (column != null)
            {
                editBinding1 = column.Binding as Binding;
            }

            if (editBinding1 != null)
            {
                if (cellValue != null)
                {
                    if (cellValue.IsReadOnly)
                    {
                        e.Cancel = true;
                        _textBuffer = "";
                    }
                    else
                    {
                        // An editable cell value settles the matter: the edit proceeds without
                        // asking the row about the property path.
                        return;
                    }
                }

                // The row judges the binding path; for example, a path of "Price" asks
                // row.IsPropertyEditable("Price").
                var propertyPath = editBinding1.Path.Path;

                if (!row.IsPropertyEditable(propertyPath))
                {
                    e.Cancel = true;
                    _textBuffer = "";
                    return;
                }
            }
        }

        #endregion

        #region Column generation and handling

        /// <summary>
        /// Builds a one-column Grid that holds an optional indent Rectangle and a centred CheckBox
        /// bound two-way to the property.
        /// </summary>
        private FrameworkElementFactory GenerateCheckBoxCellTemplate(string propertyPath, string hierarchyLevelPath, string formatString, TextAlignment alignment)
        {
            var rootElement = new FrameworkElementFactory(typeof(Grid));
            // Binding FocusedElement to the element named "checkBox" in this template gives the
            // checkbox focus within the cell.
            rootElement.SetBinding(FocusManager.FocusedElementProperty, new Binding { ElementName = "checkBox" });
            rootElement.SetValue(MarginProperty, new Thickness(0));

            var columnDef1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            columnDef1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            rootElement.AppendChild(columnDef1);


            var hierarchyLevelRectangle = new FrameworkElementFactory(typeof(Rectangle));

            // With no level path, the rectangle is collapsed and never added to the grid.
            if (string.IsNullOrWhiteSpace(hierarchyLevelPath))
                hierarchyLevelRectangle.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            else
            {
                // The width is the level times 20; for example, level 2 gives a 40-unit indent.
                hierarchyLevelRectangle.SetBinding(WidthProperty, new Binding(hierarchyLevelPath)
                {
                    Converter = new HierarchyToIndentationWidthConverter(20)
                });


                rootElement.AppendChild(hierarchyLevelRectangle);
            }

            var checkbox = new FrameworkElementFactory(typeof(CheckBox), "checkBox");
            checkbox.SetValue(Grid.ColumnProperty, 0);

            // PropertyChanged writes each click to the source at once instead of waiting for the
            // cell edit to end.
            checkbox.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding(propertyPath) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay, });
            checkbox.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkbox.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            checkbox.SetValue(MarginProperty, new Thickness(0));
            checkbox.SetValue(PaddingProperty, new Thickness(1));

            // Once loaded, a checkbox whose row is not editable, or whose bound path the row
            // refuses, is hidden, and its cell's Tag becomes "read-only". Hidden keeps the layout
            // space, unlike Collapsed.
            checkbox.AddHandler(LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                var checkBox = sender as CheckBox;

                var checkBoxBinding = BindingOperations.GetBinding(checkBox, ToggleButton.IsCheckedProperty);

                if (checkBoxBinding != null)
                {
                    if (checkBox.DataContext is IPriceRow row)
                    {
                        var bindingPath = checkBoxBinding.Path.Path;

                        if (!row.IsEditable || !row.IsPropertyEditable(bindingPath))
                        {
                            checkBox.Visibility = Visibility.Hidden;
                            var cell = UIHelper.TryFindParent<DataGridCell>(checkBox);

                            if (cell != null)
                                cell.Tag = "read-only";
                        }

                    }
                }
            }));

            rootElement.AppendChild(checkbox);

            return rootElement;
        }

        /// <summary>
        /// The editing cell uses the same converted binding as the display cell but takes the
        /// editing data template from resources.
        /// </summary>
        private FrameworkElementFactory GenerateEditingCellTemplate(string propertyPath, string formatString, TextAlignment alignment)
        {
            var editTree = new FrameworkElementFactory(typeof(ContentPresenter));
            editTree.SetBinding(ContentPresenter.ContentProperty,
                new Binding(propertyPath) { StringFormat = formatString, NotifyOnTargetUpdated = true, Converter = new NanToStringConverter() });
            editTree.SetValue(ContentTemplateProperty, this.FindResource("PriceCellValueEditingDataTemplate"));
            return editTree;
        }

        private FrameworkElementFactory GenerateCellTemplate(string propertyPath, string hierarchyLevelPath, string formatString, TextAlignment alignment)
        {
            // Doubles reach the template as text via NanToStringConverter; other values, such as
            // cell value objects, pass through unchanged.
            var tree = new FrameworkElementFactory(typeof(ContentPresenter));
            tree.SetBinding(ContentPresenter.ContentProperty,
                new Binding(propertyPath) { StringFormat = formatString, NotifyOnTargetUpdated = true, Converter = new NanToStringConverter() });
            tree.SetValue(ContentTemplateProperty, this.FindResource("PriceCellValueDataTemplate"));
            return tree;
        }

        /// <summary>
        /// Turns one column description into a template column. Checkbox columns use the same
        /// checkbox tree for display and for editing. Other columns pair a display presenter with
        /// an editing presenter and bind the raw property one-way for the clipboard. The hidden
        /// state comes from the description, and the description is then attached to the column.
        /// </summary>
        public DataGridColumn GenerateColumn(IColumnDescription column)
        {
            // Descriptions without a StringFormat default to two decimals.
            var formatString = column.StringFormat ?? "{0:F2}";

            DataGridTemplateColumnEx newColumn;

            if (column.ShowAsCheckbox)
            {
                newColumn = new DataGridTemplateColumnEx
                {
                    CellTemplate = new DataTemplate
                    {
                        VisualTree = GenerateCheckBoxCellTemplate(column.PropertyPath, column.Level, formatString, column.Alignment),
                    },
                    CellEditingTemplate = new DataTemplate
                    {
                        VisualTree = GenerateCheckBoxCellTemplate(column.PropertyPath, column.Level, formatString, column.Alignment),
                    },
                    CellStyle = (Style)FindResource("PriceCellValueStyle")
                };
            }
            else
            {
                var style = (Style)FindResource("PriceCellValueStyle");

                newColumn = new DataGridTemplateColumnEx
                {
                    CellTemplate = new DataTemplate
                    {
                        VisualTree = GenerateCellTemplate(column.PropertyPath, column.Level, formatString, column.Alignment),
                    },
                    CellEditingTemplate = new DataTemplate
                    {
                        VisualTree = GenerateEditingCellTemplate(column.PropertyPath, formatString, column.Alignment),
                    },
                    CellStyle = style,
                    ClipboardContentBinding = new Binding(column.PropertyPath) { Mode=BindingMode.OneWay, }
                };
            }

            // The description is attached only after Visibility is set, so a VisibilityChanged
            // raised by this first assignment finds no description and changes nothing.
            newColumn.VisibilityChanged += NewColumn_VisibilityChanged;
            newColumn.Visibility = !column.IsHidden ? Visibility.Visible : Visibility.Collapsed;

            SetColumnDescription(newColumn, column);
            return newColumn;
        }

        /// <summary>
        /// Keeps the description's IsHidden in step with the column, so a rebuild from the same
        /// descriptions restores a column the user hid.
        /// </summary>
        private void NewColumn_VisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            var description = PriceEditorView.GetColumnDescription(sender as DataGridColumn);
            if (description == null)
                return;
            description.IsHidden = e.Visibility != Visibility.Visible;
        }

        #endregion


        /// <summary>
        /// Holds the character of the key press that started an edit, or a dash for minus; it is
        /// emptied whenever an edit is refused.
        /// </summary>
        private string _textBuffer = "";

        /// <summary>
        /// Gives the view model the row item of the current cell, not the whole selection.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var vm = DataContext as PriceEditorViewModel;
            if (vm != null)
            {
                vm.SelectedItem = DataGrid.CurrentCell.Item;
            }
        }

        public static ColumnDescription GetColumnDescription(DependencyObject obj)
        {
            return (ColumnDescription)obj.GetValue(ColumnDescriptionProperty);
        }

        public static void SetColumnDescription(DependencyObject obj, IColumnDescription value)
        {
            obj.SetValue(ColumnDescriptionProperty, value);
        }

        /// <summary>
        /// With CommitRowOnCellEdit set, each cell edit that ends also commits its row; the flag
        /// stops the nested CellEditEnding from that commit from committing again.
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (_isManualCommit)
                return;

            _isManualCommit = true;
            if (this.CommitRowOnCellEdit)
                DataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            _isManualCommit = false;
        }

        /// <summary>
        /// Starts an edit for keys that type a value: single-character key names, top-row digits,
        /// any NumPad key and both minus keys.
        /// </summary>
        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key.ToString();
            var startEdit = false;
            // Key enum names are tested; letters such as Key.A are one character long, and top-row
            // digits look like "D7".
            if (key.Length == 1 && char.IsLetterOrDigit(key[0]))
            {
                startEdit = true;
            }
            else if (key.Length == 2 && key[0] == 'D' && char.IsDigit(key[1]))
            {
                startEdit = true;
            }
            else if (key.StartsWith("NumPad"))
            {
                startEdit = true;
            }
            else if(e.Key==Key.OemMinus || e.Key==Key.Subtract)
            {
                startEdit = true;
            }

            if (startEdit)
            {
                // The last character of the key name is the typed character; for example, Key.D7
                // gives "7", Key.NumPad3 gives "3" and Key.A gives an upper-case "A".
                _textBuffer = key.Last().ToString();
                if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                    _textBuffer = "-";

                // e.Handled stays false, so the key press keeps routing after BeginEdit.
                DataGrid.BeginEdit();
            }
        }

        private void DataGridCell_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }

    /// <summary>
    /// Shows doubles as two-decimal text, or as "-" when GetActualNumberOrNull returns null; all
    /// other values pass through unchanged.
    /// </summary>
    internal class NanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double d)
            {
                var actualValue = d.GetActualNumberOrNull();
                // ToString("F2") uses the current thread culture, not the culture argument; for
                // example, 1234.5 becomes "1234.50" under en-US.
                return actualValue.HasValue ? actualValue.Value.ToString("F2") : "-";
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Turns an integer hierarchy level into a width; for example, level 3 with MultiplyBy 20 gives
    /// 60.
    /// </summary>
    public class HierarchyToIndentationWidthConverter : IValueConverter
    {
        public double MultiplyBy { get; set; }

        public HierarchyToIndentationWidthConverter(double multiplyBy)
        {
            MultiplyBy = multiplyBy;
        }

        /// <summary>
        /// Leaves MultiplyBy at 0, so every level maps to width 0 until the property is set.
        /// </summary>
        public HierarchyToIndentationWidthConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound level must be a boxed int; a value of any other type throws on the cast.
            return ((int)value) * MultiplyBy;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
