// Stand-in for Telerik UI for WPF's grid columns (GridViewColumn, GridViewDataColumn, GridViewSelectColumn), which no registry here serves.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>A column of a RadGridView: header, width, cell template and style.</summary>
    public class GridViewColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(GridViewLength), typeof(GridViewColumn), new PropertyMetadata(GridViewLength.Auto, OnWidthChanged));

        public static readonly DependencyProperty ActualWidthProperty =
            DependencyProperty.Register(nameof(ActualWidth), typeof(double), typeof(GridViewColumn), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty CellStyleProperty =
            DependencyProperty.Register(nameof(CellStyle), typeof(Style), typeof(GridViewColumn), new PropertyMetadata(null));

        /// <summary>
        /// Stored only: no cell here ever enters edit mode, unlike Telerik, where a read-only
        /// column blocks editing of its cells.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(GridViewColumn), new PropertyMetadata(false));

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public GridViewLength Width
        {
            get => (GridViewLength)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public double ActualWidth
        {
            get => (double)GetValue(ActualWidthProperty);
            private set => SetValue(ActualWidthProperty, value);
        }

        public DataTemplate CellTemplate
        {
            get => (DataTemplate)GetValue(CellTemplateProperty);
            set => SetValue(CellTemplateProperty, value);
        }

        public Style CellStyle
        {
            get => (Style)GetValue(CellStyleProperty);
            set => SetValue(CellStyleProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public string UniqueName { get; set; }

        /// <summary>Whether the user may drag the column's width.</summary>
        public bool IsResizable { get; set; } = true;

        /// <summary>The column's place among the grid's columns.</summary>
        public int DisplayIndex => DataControl?.Columns.IndexOf(this) ?? -1;

        public GridViewDataControl DataControl { get; internal set; }

        /// <summary>The content of this column's cell for an item: the cell template's, else the item itself.</summary>
        public virtual object GetCellContent(object item) => item;

        /// <summary>
        /// ActualWidth follows only absolute widths and is NaN for Auto or star, unlike Telerik,
        /// where it is the column's rendered width.
        /// </summary>
        private static void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var length = (GridViewLength)e.NewValue;
            ((GridViewColumn)d).ActualWidth = length.IsAbsolute ? length.Value : double.NaN;
        }
    }

    /// <summary>A column showing the value that DataMemberBinding reads from each row's item.</summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        public string DataFormatString { get; set; }

        public override object GetCellContent(object item)
        {
            if (DataMemberBinding == null || item == null)
                return item;
            var probe = new FrameworkElement { DataContext = item };
            var binding = new Binding
            {
                Path = DataMemberBinding.Path,
                Converter = DataMemberBinding.Converter,
                ConverterParameter = DataMemberBinding.ConverterParameter,
                StringFormat = DataMemberBinding.StringFormat ?? DataFormatString,
                Mode = BindingMode.OneTime
            };
            probe.SetBinding(FrameworkElement.TagProperty, binding);
            return probe.Tag;
        }
    }

    /// <summary>A data column.</summary>
    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>A column of check boxes that select their rows.</summary>
    public class GridViewSelectColumn : GridViewColumn
    {
    }

    /// <summary>A grid's columns; each column added learns its grid.</summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        private readonly GridViewDataControl _owner;

        public GridViewColumnCollection(GridViewDataControl owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            item.DataControl = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, GridViewColumn item)
        {
            this[index].DataControl = null;
            item.DataControl = _owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].DataControl = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var column in this)
                column.DataControl = null;
            base.ClearItems();
        }
    }
}
