/*
 * Turns a tab's groups of user actions into WPF controls in three forms: a flat list of buttons, a
 * ribbon tab with one ribbon group per action group, and a context menu. The context menu holds
 * only the actions whose commands can run for the clicked item. Actions keep their list order in
 * every form.
 */
namespace BriveMex.MainUI.Helpers;

using Common.UI.Collections;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

public class UserActionTab : List<UserActionGroup>
{
    private TranslationObject _translation;

    public UserActionTab(TranslationObject translation, params UserActionGroup[] userActions)
        : base(userActions)
    {
        _translation = translation;
    }

    /// <summary>
    /// Group boundaries are dropped here. Each action becomes a right-aligned button with its
    /// 24-pixel icon beside its label.
    /// </summary>
    public List<RadButton> GetRadButtons()
    {
        var buttons = new List<RadButton>();
        foreach (var group in this)
        {
            foreach (var userAction in group)
            {
                var sp = new StackPanel()
                {
                    Orientation = Orientation.Horizontal
                };
                var image = new Image
                {
                    Source = new BitmapImage(userAction.IconSource),
                    Margin = new System.Windows.Thickness(0, 0, 3, 0),
                    Height = 24,
                    Width = 24,
                };
                RenderOptions.SetBitmapScalingMode(image, System.Windows.Media.BitmapScalingMode.HighQuality);
                sp.Children.Add(image);
                sp.Children.Add(new TextBlock { Text = userAction.ToString(), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                buttons.Add(new RadButton()
                {
                    Content = sp,
                    Margin = new System.Windows.Thickness(0, 10, 10, 10),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    Command = userAction.Command
                });
            }
        }
        return buttons;
    }

    private ObservableCollectionEx<RadRibbonGroup> GetRibbonGroups()
    {
        var groups = new ObservableCollectionEx<RadRibbonGroup>();
        foreach (var group in this)
        {
            var rg = new RadRibbonGroup()
            {
                Header = group.ToString(),
                VariantsSource = RibbonHelper.Variants
            };
            foreach (var userAction in group)
            {
                rg.Items.Add(RibbonHelper.CreateButton(userAction.ToString(), userAction.IconSource, userAction.Command));
            }
            groups.Add(rg);
        }

        return groups;
    }

    public RadRibbonTab GetRibbonTab(ICustomViewModelBaseExtension vm)
    {
        var tab = new RadRibbonTab()
        {
            Header = ToString(),
            ItemsSource = GetRibbonGroups()
        };
        return vm.CommonServices.RibbonService.FillRibbonTab(tab, vm);
    }

    public ObservableCollectionEx<RadMenuItem> GetRadMenuItems(object clickedItem)
    {
        var items = new List<RadMenuItem>();
        foreach (var group in this)
        {
            bool groupHasValidItems = false;
            foreach (var userAction in group)
            {
                // Each command is asked with the clicked item, so an action that cannot run is
                // left out rather than shown disabled.
                if (!userAction.Command.CanExecute(clickedItem)) continue;

                groupHasValidItems = true;
                var mi = new RadMenuItem()
                {
                    Icon = new Image { Source = new BitmapImage(userAction.IconSource) },
                    Header = userAction.ContextMenuTranslation,
                    Command = userAction.Command
                };
                items.Add(mi);
            }

            // A separator follows each group that kept at least one item. A non-empty list
            // therefore always ends in a separator, which is removed below.
            if (groupHasValidItems)
            {
                items.Add(new RadMenuSeparatorItem());
            }
        }

        if (items.Count > 0)
        {
            items.RemoveAt(items.Count - 1);
            // After that trailing separator is removed, at least one action remains, so the
            // division below is never by zero.
            double separatorCount = items.Count(x => x is RadMenuSeparatorItem);
            // Separators are all removed when they are too dense. For example, two one-action
            // groups give 1/3 ≥ 0.5 − 1/4, so the separators go. Two two-action groups give 1/5 <
            // 0.5 − 1/6, so the separator stays.
            if (separatorCount / items.Count >= 0.5 - (1.0 / (2 + items.Count - separatorCount)))
            {
                items.RemoveAll(x => x is RadMenuSeparatorItem);
            }
        }

        return new ObservableCollectionEx<RadMenuItem>(items);
    }

    public override string ToString()
    {
        return _translation;
    }
}
