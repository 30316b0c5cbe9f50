/*
 * Node of a UI tree that holds a display name, rich-text runs for the label, child nodes, an
 * optional view model, and a type string and id for lookups. Children get their Parent
 * back-reference whenever the Items collection is replaced or changes, which lets
 * GetParentOrSelfWithType walk upward by type. When the attached view model reports a change to
 * Name, the node copies that name and raises its own PropertyChanged. Event subscriptions go
 * through WeakEventManager, so the collections and view models do not hold the node alive.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Models
{
    public class TreeViewItem : INotifyPropertyChanged
    {
        private bool _hasDocumentHost;
        private ViewModelBase _viewModel;
        private ObservableCollectionEx<TreeViewItem> _items;
        private string _name;
        private ObservableCollectionEx<Inline> _textFormat;
        private string _treeItemType;
        private int _id;

        #region constructors

        /// <summary>
        /// The Run is created through the application dispatcher because WPF content elements
        /// belong to the thread that creates them. Invoke waits, so TextFormat is set before the
        /// constructor returns.
        /// </summary>
        public TreeViewItem(string name)
        {
            _name = name;
            Application.Current.Dispatcher.Invoke(() =>
            {
                _textFormat = new ObservableCollectionEx<Inline>
                {
                    new Run(name)
                };
            });
        }
        #endregion constructors

        #region properties

        public bool HasDocumentHost
        {
            get { return _hasDocumentHost; }
            set
            {
                if (_hasDocumentHost != value)
                {
                    _hasDocumentHost = value;
                    OnPropertyChanged(nameof(HasDocumentHost));
                }
            }
        }

        public ObservableCollectionEx<TreeViewItem> Items
        {
            get
            {
                // Created on first access and then subscribed, so children added later also get
                // Parent set.
                if (_items == null)
                {
                    _items = new ObservableCollectionEx<TreeViewItem>();
                    WeakEventManager<ObservableCollectionEx<TreeViewItem>, System.Collections.Specialized.NotifyCollectionChangedEventArgs>
                        .AddHandler(_items, nameof(_items.CollectionChanged), Items_CollectionChanged);
                }

                return _items;
            }

            set
            {
                if (_items != value)
                {
                    _items = value;

                    // Existing children are reparented before subscribing, because adding the
                    // handler does not fire for items that are already present.
                    foreach (var item in _items)
                    {
                        item.Parent = this;
                    }

                    OnPropertyChanged(nameof(Items));
                    WeakEventManager<ObservableCollectionEx<TreeViewItem>, System.Collections.Specialized.NotifyCollectionChangedEventArgs>
                        .AddHandler(_items, nameof(_items.CollectionChanged), Items_CollectionChanged);
                }
            }
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every change reassigns Parent on all items in the collection, not just new ones. For
            // example, adding one child to a node with three children sets Parent on all four.
            foreach (var item in (ObservableCollectionEx<TreeViewItem>)sender)
            {
                item.Parent = this;
            }
        }

        /// <summary>
        /// Unlike Name, TreeItemType and Id raise no PropertyChanged.
        /// </summary>
        public string TreeItemType
        {
            get { return _treeItemType; }
            set
            {
                if (_treeItemType != value)
                {
                    _treeItemType = value;
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public ObservableCollectionEx<Inline> TextFormat
        {
            get { return _textFormat; }
            set
            {
                if (_textFormat != value)
                {
                    // The value is wrapped in a new collection rather than stored as given, so the
                    // getter returns a different instance from the one that was set.
                    _textFormat = new ObservableCollectionEx<Inline>(value);
                    OnPropertyChanged(nameof(TextFormat));
                }
            }
        }

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                }
            }
        }

        public ViewModelBase ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel != value)
                {
                    _viewModel = value;
                    OnPropertyChanged(nameof(ViewModel));
                    // The weak subscription lets the view model's Name changes flow into this node
                    // through ViewModel_PropertyChanged.
                    WeakEventManager<ViewModelBase, PropertyChangedEventArgs>
                        .AddHandler(_viewModel, nameof(_viewModel.PropertyChanged), ViewModel_PropertyChanged);
                }
            }
        }

        public TreeViewItem Parent { get; private set; }

        #endregion properties

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion events

        /// <summary>
        /// Checks this node, then walks up through the parents. For example, with a leaf of type
        /// "Design" under a parent of type "Project", calling this with "Project" on the leaf
        /// returns the parent. If no node up to the root matches, the result is null.
        /// </summary>
        public TreeViewItem GetParentOrSelfWithType(string itemType)
        {
            if (TreeItemType == itemType)
            {
                return this;
            }
            if (Parent == null)
            {
                return null;
            }
            if (Parent.TreeItemType == itemType)
            {
                return Parent;
            }

            return Parent.GetParentOrSelfWithType(itemType);
        }

        #region OnPropertyChanged

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion OnPropertyChanged

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a property literally named Name is mirrored. Its value is read by reflection
            // from the sender's runtime type, and it is assigned through the Name setter, so this
            // node raises its own change event.
            if (e.PropertyName == nameof(Name))
            {
                Name = (string)sender.GetType().GetProperty(nameof(Name)).GetValue(sender, null);
            }
        }
    }
}
