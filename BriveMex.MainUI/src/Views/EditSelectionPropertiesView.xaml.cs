/*
 * Code-behind for a grid of selection properties with nested detail grids. It attaches the style
 * context menu, expands all hierarchy items once the data loads, ties the detail column widths to
 * the parent grid's columns, and stops bring-into-view scrolling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.UITelerik.Classes;
using Microsoft.Xaml.Behaviors;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.Converters;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace BriveMex.MainUI.Views;
/// <summary>
/// Interaction logic for EditSelectionPropertiesView.xaml
/// </summary>
public partial class EditSelectionPropertiesView : UserControl
{
    public EditSelectionPropertiesView()
    {
        InitializeComponent();
        Interaction.GetBehaviors(StyleList).Add(new ContextMenuBehavior<StyleViewModel>());
    }
 
    private void RadGridView_DataLoaded(object sender, EventArgs e)
    {
        ((RadGridView)sender).ExpandAllHierarchyItems();
    }

    private void RadGridViewDetails_Loaded(object sender, RoutedEventArgs e)
    {
        var parent = (RadGridView) sender;
        // Widths are bound by index to the parent's columns, so the parent needs at least as many
        // columns as the detail grid. Only the first column goes through AddNumberConverter with
        // parameter 28; the others copy the parent width as it is.
        Binding widthBinding = new Binding("ActualWidth") { Source = parent.ParentRow.GridViewDataControl.Columns[0], Converter = new AddNumberConverter(), ConverterParameter = 28 };
        parent.Columns[0].SetBinding(GridViewColumn.WidthProperty, widthBinding);
        for (int i = 1; i < parent.Columns.Count; i++)
        {
            widthBinding = new Binding("ActualWidth") { Source = parent.ParentRow.GridViewDataControl.Columns[i] };
            parent.Columns[i].SetBinding(GridViewColumn.WidthProperty, widthBinding);
        }
    }

    private void RadGridView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
        // Handling the request stops the grid from scrolling itself to the element that asked.
        e.Handled = true;
    }
}
