/*
 * A user control that shows a list of items in an inner data grid, with commands to add and delete
 * items. Callers supply the columns, the item list, the selected-items list and a GetAllItems
 * function through dependency properties. Adding reads every column's header and binding path,
 * opens the IObjectSelector service over all candidate items, and appends what the user picks;
 * deleting removes the current selection. The optional OnCommandAdd and OnCommandDelete commands
 * run after their own list changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Common.UI.Helpers;
using Common.UI.MVVM;
using Common.UI.ServiceLocator;
using ZALRIRO.Common.Utils;

namespace Common.UI.Controls
{
    /// <summary>
    /// Interaction logic for ItemsEditor.xaml
    /// </summary>
    public partial class ItemsEditor : UserControl
    {
        public ItemsEditor()
        {
            InitializeComponent();
            // Columns is created here and observed so that any later add or remove is mirrored
            // into the inner Grid.
            Columns = new ObservableCollection<DataGridColumn>();
            Columns.CollectionChanged += Columns_CollectionChanged;
        }

        public static DependencyProperty HeaderProperty { get; }       = UIHelper.RegisterDependencyProperty(null, nameof(HeaderProperty));
        public static DependencyProperty ItemsProperty { get; }        = UIHelper.RegisterDependencyProperty(null, nameof(ItemsProperty));
        public static DependencyProperty SelectedItemsProperty { get; }= UIHelper.RegisterDependencyProperty(null, nameof(SelectedItemsProperty));
        public static DependencyProperty OnCommandAddProperty { get; } = UIHelper.RegisterDependencyProperty(null, nameof(OnCommandAddProperty));
        public static DependencyProperty OnCommandDeleteProperty { get; } = UIHelper.RegisterDependencyProperty(null, nameof(OnCommandDeleteProperty));
        public static DependencyProperty IsEditingProperty { get; } = UIHelper.RegisterDependencyProperty(null, nameof(IsEditingProperty));
        public static DependencyProperty ColumnsProperty { get; } = UIHelper.RegisterDependencyProperty(null, nameof(ColumnsProperty));

        public static DependencyProperty GetAllItemsProperty { get; } = UIHelper.RegisterDependencyProperty(null, nameof(GetAllItemsProperty));
        public static DependencyProperty DataGridStyleProperty { get; } = UIHelper.RegisterDependencyProperty(null, nameof(DataGridStyleProperty));
        

        private RelayCommand _commandAdd;
        public ICommand CommandAdd
        {
            // Created on first access and reused afterwards.
            get { return _commandAdd ?? (_commandAdd = new RelayCommand(CommandAdd_Executed)); }
        }

        private RelayCommand _commandDelete;
        public ICommand CommandDelete
        {
            get { return _commandDelete ?? (_commandDelete = new RelayCommand(CommandDelete_Executed)); }
        }        

        public Style DataGridStyle
        {
            get { return (Style) GetValue(DataGridStyleProperty); }
            set { SetValue(DataGridStyleProperty, value); }
        }

        public string Header
        {
            get { return (string) GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public IList Items
        {
            get { return (IList) GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public Func<IEnumerable> GetAllItems
        {
            get { return (Func<IEnumerable>) GetValue(GetAllItemsProperty); }
            set { SetValue(GetAllItemsProperty, value); }
        }


        public ICommand OnCommandAdd
        {
            get { return (ICommand) GetValue(OnCommandAddProperty); }
            set { SetValue(OnCommandAddProperty, value); }
        }

        public ICommand OnCommandDelete
        {
            get { return (ICommand)GetValue(OnCommandDeleteProperty); }
            set { SetValue(OnCommandDeleteProperty, value); }
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public ObservableCollection<DataGridColumn> Columns
        {
            get { return (ObservableCollection<DataGridColumn>) GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public void CommandAdd_Executed(object args)
        {
            // GetAllItems must be set and must return an IList; the result is used both as the
            // candidate list and to find the item type.
            IList listAllItems = GetAllItems() as IList;

            // Every column must be a DataGridBoundColumn with a Binding whose header is a string;
            // any other column makes the cast throw. The query is deferred and runs once for the
            // headers and once for the paths.
            var columnInfo = from DataGridBoundColumn x in Columns
                             select (Header: (string)x.Header, Path: ((Binding)x.Binding).Path.Path);


            // The type is taken from the first candidate, so an empty candidate list passes a null
            // type.
            CommandAdd_Executed(listAllItems.Count > 0 ? listAllItems.Cast<object>().First().GetType() : null,
                                listAllItems, 
                                Items, 
                                SelectedItems, 
                                columnInfo.Select(x => x.Header).ToArray(),
                                columnInfo.Select(x => x.Path).ToArray());
            // Runs whether or not the selector returned anything.
            if(OnCommandAdd!=null)
                OnCommandAdd.Execute(args);
        }

        public void CommandDelete_Executed(object args)
        {
            if (Items == null) return;

            // Copied to an array first, so removing from Items cannot disturb this loop even if it
            // also changes SelectedItems.
            foreach (object o in SelectedItems.Cast<object>().ToArray())
                Items.Remove(o);

            SelectedItems.Clear();

            if (OnCommandDelete != null)
                OnCommandDelete.Execute(args);
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds the grid's whole column list on any change rather than applying the single
            // change.
            Grid.Columns.Clear();
            Grid.Columns.AddRangeCustom(Columns);
        }

        public static void CommandAdd_Executed(Type type, IList allItems, IList items, IList selectedItems, string[] columnNames, string[] columnPaths)
        {
            // Column paths are passed before column names, the reverse of this method's own
            // parameter order. A null result means nothing was chosen, and the lists are left
            // untouched.
            List<object> result = Services.Get<IObjectSelector>().Show(type, allItems, columnPaths, columnNames, false, true);
            if (result == null) return;

            // The selection is cleared, and picked items are then appended to items without any
            // duplicate check.
            selectedItems.Clear();
            foreach (object o in result)
                items.Add(o);
        }

        public static void CommandAdd_Executed<TItem>(IList<TItem> allItems, IList<TItem> items, IList<TItem> selectedItems, string[] columnNames, string[] columnPaths) where TItem : INotifyPropertyChanged
        {
            // Same flow as the untyped overload, but the type comes from TItem and every returned
            // object must cast to TItem.
            List<object> result = Services.Get<IObjectSelector>().Show(typeof(TItem), allItems, columnPaths, columnNames, false, true);
            if(result == null) return;

            selectedItems.Clear();
            foreach (TItem o in result.Cast<TItem>())
                items.Add(o);
        }
    }
}
