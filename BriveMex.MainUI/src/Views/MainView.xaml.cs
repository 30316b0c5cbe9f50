#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Common.UI;
using Common.UITelerik.Classes;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using TreeViewItem = BriveMex.MainUI.Models.TreeViewItem;

#endregion

namespace BriveMex.MainUI.Views
{
    /// <summary>
    ///     Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            Interaction.GetBehaviors(ProjectTree).Add(new ContextMenuBehavior<TreeViewItem>());
            DataContextChanged += (sender, e) =>
            {
                if (e.OldValue is MainViewModel oldViewModel)
                    oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                if (e.NewValue is MainViewModel newViewModel)
                    newViewModel.PropertyChanged += ViewModel_PropertyChanged;
            };
        }

        /// <summary>
        /// Runs each time the view loads. It wires the view model's close request to the hosting
        /// ribbon window, then hands over the docking control and restores the layout.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MainViewModel).RequestClose += OnCloseDialog;

            var vm = DataContext as MainViewModel;

            if (vm != null)
            {
                // Assigned before LoadLayoutCommand executes, so the command can reach MainSector.
                vm.DockingLayoutControl = MainSector;
                vm.LoadLayoutCommand.Execute(null);
            }
        }

        /// <summary>
        /// Sender and arguments are ignored. Whatever raised RequestClose, the nearest
        /// RadRibbonWindow ancestor is closed.
        /// </summary>
        public void OnCloseDialog(object sender, EventArgs e)
        {
            this.ParentOfType<RadRibbonWindow>().Close();
        }

        /// <summary>
        /// A pane dragged over the docking: DockHelper (through the view model) limits where it may dock.
        /// </summary>
        private void MainSector_PreviewShowCompass(object sender, PreviewShowCompassEventArgs e)
        {
            (DataContext as MainViewModel)?.PreviewShowCompassCommand.Execute(e);
        }

        /// <summary>
        /// The node the user selects becomes the view model's SelectedItem.
        /// </summary>
        private void ProjectTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is MainViewModel vm && e.NewValue is TreeViewItem item && vm.SelectedItem != item)
                vm.SelectedItem = item;
        }

        /// <summary>
        /// Whoever sets SelectedItem (the tree, or the view model on loading a project, adding or
        /// removing an order), its view is shown through TreeViewSelectionChangedCommand and the
        /// node is selected in the tree once its container exists.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainViewModel.SelectedItem))
                return;

            var vm = (MainViewModel)sender;
            var item = vm.SelectedItem;
            vm.TreeViewSelectionChangedCommand.Execute(item);
            Dispatcher.BeginInvoke(new Action(() => SelectInTree(item)), DispatcherPriority.Background);
        }

        /// <summary>
        /// A tree node's text is the node's TextFormat, set before the node joins the tree; the
        /// text block gets copies of its runs, as a run belongs to one text block only.
        /// </summary>
        private void TreeItemText_Loaded(object sender, RoutedEventArgs e)
        {
            var textBlock = (TextBlock)sender;
            if (textBlock.DataContext is TreeViewItem node)
            {
                textBlock.Inlines.Clear();
                foreach (var run in node.TextFormat.OfType<Run>())
                    textBlock.Inlines.Add(new Run(run.Text) { TextDecorations = run.TextDecorations });
            }
        }

        private void SelectInTree(TreeViewItem item)
        {
            if (item == null)
                return;

            var path = new Stack<TreeViewItem>();
            for (var node = item; node != null; node = node.Parent)
                path.Push(node);

            ItemsControl parent = ProjectTree;
            System.Windows.Controls.TreeViewItem container = null;
            while (path.Count > 0)
            {
                container = parent.ItemContainerGenerator.ContainerFromItem(path.Pop()) as System.Windows.Controls.TreeViewItem;
                if (container == null)
                    return;
                if (path.Count > 0)
                {
                    container.IsExpanded = true;
                    container.UpdateLayout();
                }
                parent = container;
            }
            container.IsSelected = true;
        }
    }
}
