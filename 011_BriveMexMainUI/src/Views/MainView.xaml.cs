#region

using System;
using System.Windows;
using System.Windows.Controls;
using Common.UI;
using Common.UITelerik.Classes;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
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
    }
}
