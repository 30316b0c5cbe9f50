/*
 * Builds the dependency view for one catalogue: the selection values chosen in the given styles
 * become groups, each holding the catalogue's designs split into design groups with check boxes. A
 * checked box disables its designs in every group whose selection type is the target of a
 * dependency link from the box's value. Unchecking re-enables only designs that no other
 * still-checked source box covers. The constructor builds the groups, then calls
 * DependencyDataChanged with no argument to apply the boxes that start checked. Later, each box
 * change is passed back to DependencyDataChanged.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System;

namespace BriveMex.MainUI.ViewModels;
public class CatalogueGroupViewModel : EntityEditorViewModelBase<FusionCatalogueVersion, SelectModifiedStylesViewModel>
{
    public string Name => Entity.Name;
    private ObservableCollectionEx<SelectionValueGroupViewModel> _selectionValueGroups = new ObservableCollectionEx<SelectionValueGroupViewModel>();
    public ObservableCollectionEx<SelectionValueGroupViewModel> SelectionValueGroups => _selectionValueGroups;

    public CatalogueGroupViewModel(IDataContext context, SelectModifiedStylesViewModel parent, CommonUiServices commonServices, List<Design> allDesigns, FusionCatalogueVersion catalogue, List<Style> styles) : base(parent, commonServices, catalogue)
    {
        // Catalogue data is loaded only when the selection types are still null; the dependency
        // links read later come from this data.
        if (catalogue.FusionSelectionTypes == null)
        {
            catalogue.LoadCatalogueData(context, null, null);
        }

        // Keeps only designs that have a private style in this catalogue and clones them. Each
        // clone's PrivateStyles is then narrowed to this catalogue's styles, so the groups never
        // see another catalogue's styles.
        var allFilteredDesigns = allDesigns.Where(x => x.PrivateStyles.Any(y => y.FusionCatalogueId == catalogue.Id)).Select(x => x.Clone()).ToList();
        allFilteredDesigns.ForEach(x =>
        {
            x.PrivateStyles = x.PrivateStyles.Where(y => y.FusionCatalogueId == catalogue.Id).ToList();
        });

        // Merges the values of all styles, keeps the first of any that share a ToString text, and
        // sorts them by their type's SortSequence. For example, two styles that select the same
        // value produce one group.
        var selectedSelectionValues = styles.SelectMany(x => x.SelectedSelectionValues).GroupBy(x => x.ToString()).Select(x => x.First()).OrderBy(x => x.Value.SelectionType.SortSequence).ToList();
        foreach (var selectedValue in selectedSelectionValues)
        {
            var newEditor = new SelectionValueGroupViewModel(this, CommonServices, selectedValue, allFilteredDesigns);
            // A group with no design groups is dropped, so it can never be a target or a source in
            // the dependency passes.
            if (newEditor.DesignGroups.Count > 0)
                _selectionValueGroups.Add(newEditor);
        }

        DependencyDataChanged();
    }

    /// <summary>
    /// With a box, applies only that box's change and returns. With null, it replays every checked
    /// box through CheckBoxChecked. This pass only disables designs and never re-enables any.
    /// </summary>
    public void DependencyDataChanged(KeyValueViewModel<SelectedSelectionValue, bool> viewModel = null)
    {
        if (viewModel != null)
        {
            if (viewModel.Value)
                CheckBoxChecked(viewModel);
            else
                CheckBoxUnchecked(viewModel);

            return;
        }

        foreach (var selectionValue in SelectionValueGroups)
        {
            foreach (var designGroup in selectionValue.DesignGroups)
            {
                foreach (var item in designGroup.CheckBoxes.Where(x => x.Value).ToList())
                {
                    CheckBoxChecked(item);
                }
            }
        }
    }

    private void CheckBoxUnchecked(KeyValueViewModel<SelectedSelectionValue, bool> viewModel)
    {
        // These are the designs of the unchecked box's own design group, which are the candidates
        // for re-enabling.
        var checkedDesigns = viewModel.GetParentOfType<DesignGroupViewModel>().AllDesigns;
        var targetModels = GetTargetVMs(viewModel.Key.Value);
        foreach (var selectionValueGroup in targetModels)
        {
            // For each design group of the target, lists the ids of its designs that the unchecked
            // box had disabled. For example, if the box's group holds designs A and B and a target
            // design group holds A and C, the list is [A].
            var dictionary = selectionValueGroup.DesignGroups.ToDictionary(x => x, x => x.AllDesigns.Intersect(checkedDesigns).Select(y => y.Id).ToList());

            var selfValue = selectionValueGroup.Entity.Value;
            var models = GetSourceVMs(selfValue);
            // The target is removed from its own sources so its boxes are not counted. The
            // unchecked box itself has Value false, so the filter below skips it.
            models.Remove(selectionValueGroup);
            foreach(var selectionValue in models)
            {
                foreach (var designGroup in selectionValue.DesignGroups)
                {
                    foreach (var item in designGroup.CheckBoxes.Where(x => x.Value).ToList())
                    {
                        var itemDesigns = item.GetParentOfType<DesignGroupViewModel>().AllDesigns;
                        var commonDesignIds = itemDesigns.Intersect(checkedDesigns).Select(x => x.Id).ToList();

                        // A design that another still-checked source box also covers must stay
                        // disabled, so its id is removed from every candidate list.
                        if (commonDesignIds.Count != 0)
                        {
                            foreach (var designGroupVM in dictionary.Keys)
                            {
                                dictionary[designGroupVM].RemoveAll(x => commonDesignIds.Contains(x));
                            }
                        }
                    }
                }
            }

            // Only ids left after all sources are checked get enabled. In the example, A is
            // re-enabled unless some other checked box's group also contains A.
            foreach (var key in dictionary.Keys)
            {
                foreach (var designId in dictionary[key])
                {
                    key.EnableDesignId(designId);
                }
            }
        }
    }

    private void CheckBoxChecked(KeyValueViewModel<SelectedSelectionValue, bool> checkBoxVM)
    {
        // Every design in the checked box's group is disabled in every design group of each
        // target, not only in groups that contain that design.
        var models = checkBoxVM.GetParentOfType<DesignGroupViewModel>().AllDesigns;
        var targetModels = GetTargetVMs(checkBoxVM.Key.Value);
        foreach (var selectionValueGroup in targetModels)
        {
            foreach (var designVM in selectionValueGroup.DesignGroups)
            {
                foreach (var model in models)
                {
                    designVM.DisabledDesignId(model.Id);
                }
            }
        }
    }

    private List<SelectionValueGroupViewModel> GetTargetVMs(SelectionValue childValue)
    {
        // Targets are matched by selection type, not by value, so a link to any value of a type
        // affects the whole group of that type.
        var oldDependencyTargetTypeIds = childValue.Links.Where(x => x.IsDependency).Select(x => x.Target.SelectionTypeId);
        return SelectionValueGroups.Where(x => oldDependencyTargetTypeIds.Contains(x.SelectionType.Id)).ToList();
    }

    private List<SelectionValueGroupViewModel> GetSourceVMs(SelectionValue parentValue)
    {
        // The reverse of GetTargetVMs: groups whose type has a dependency link that points at this
        // value, or that hold a box whose value has a dependency link to any value of its
        // selection type (as CheckBoxChecked disables by type).
        var sourceTypeIds = parentValue.LinksTarget.Where(x => x.IsDependency).Select(x => x.Source.SelectionTypeId)
            .Concat(SelectionValueGroups.Where(x => x.DesignGroups.Any(d => d.CheckBoxes.Any(c => c.Key.Value.Links.Any(y => y.IsDependency && y.Target.SelectionTypeId == parentValue.SelectionTypeId)))).Select(x => x.SelectionType.Id)).ToList();
        // The filter visits each group once, so repeated ids in sourceTypeIds never return a group
        // twice.
        return SelectionValueGroups.Where(x => sourceTypeIds.Contains(x.SelectionType.Id)).ToList();
    }
}
