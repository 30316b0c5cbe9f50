/*
 * Builds, for one selected selection value, the groups of designs whose styles use other values of
 * the same type. For each design it collects the values of the same DLT type that differ from this
 * one in value id or color order. Designs with the same set of such values then share one
 * DesignGroupViewModel. Dependency changes coming from those groups are passed up to the catalogue
 * group.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BriveMex.MainUI.ViewModels
{
    public class SelectionValueGroupViewModel : EntityEditorViewModelBase<SelectedSelectionValue, CatalogueGroupViewModel>
    {
        private List<DesignGroupViewModel> _designGroups;

        public SelectionType SelectionType { get; private set; }

        /// <summary>
        /// The getter is true when at least one group still has an enabled design; the setter
        /// ignores its value and only raises the change, which DesignGroupViewModel uses.
        /// </summary>
        public bool AnyDesignGroups 
        { 
            get
            {
                return DesignGroups.Any(x => x.AnyDesigns);
            }
            set
            {
                OnPropertyChanged(nameof(AnyDesignGroups));
            }
        }

        public List<DesignGroupViewModel> DesignGroups { get { return _designGroups; } }

        public string Name
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Gives "type: value", plus the color names in brackets when any are selected.
                sb.AppendFormat("{0}: {1}", Entity.Value.SelectionType.Name, Entity.Value.Value);

                if (Entity.SelectedColors.Count > 0)
                {
                    sb.AppendFormat(" ({0})", string.Join(", ", Entity.SelectedColors.Select(x => x.Color.Name)));
                }

                return sb.ToString();
            }
        }

        public SelectionValueGroupViewModel(CatalogueGroupViewModel parent, CommonUiServices commonServices, SelectedSelectionValue selectionValue, List<Design> validDesigns) : base(parent, commonServices, selectionValue)
        {
            SelectionType = selectionValue.Value.SelectionType;

            Dictionary<Design, List<SelectedSelectionValue>> valueCounterPerDesign = new Dictionary<Design, List<SelectedSelectionValue>>();

            foreach (Design d in validDesigns)
            {
                List<SelectedSelectionValue> otherValues = d.PrivateStyles.SelectMany(x => x.SelectedSelectionValues).Where(x => 
                {
                    // Missing color lists count as empty, and order matters: with this value at id
                    // 5 colors [1,2], a value id 5 [2,1] is kept and id 5 [1,2] is dropped.
                    return x.Value.SelectionType.DltTypeId == SelectionType.DltTypeId && (x.ValueId != selectionValue.Value.Id || !(x.OrderedColorIds ?? new List<int>()).SequenceEqual(selectionValue.OrderedColorIds ?? new List<int>()));
                }).GroupBy(x => x.ToString()).Select(x => x.First()).ToList();

                // A design without any other value of this type joins no group.
                if (otherValues.Count > 0)
                {
                    valueCounterPerDesign.Add(d, otherValues);
                }
            }

            // Designs are keyed by the sorted, comma-joined text of their values, so {x,y} and
            // {y,x} fall together; each group keeps the design array as key and the first design's
            // value list.
            var d2 = valueCounterPerDesign.GroupBy(x => string.Join(",", x.Value.Select(y => y.ToString()).OrderBy(y => y).ToList())).ToDictionary(x => x.Select(y => y.Key).ToArray(), x => x.Select(y => y.Value).First());

            _designGroups = new List<DesignGroupViewModel>();

            foreach (Design[] designs in d2.Keys)
            {
                // One design group per distinct value set, showing that set's values as
                // checkboxes.
                _designGroups.Add(new DesignGroupViewModel(this, commonServices, designs, d2[designs]));
            }
        }

        public void DependencyDataChanged(KeyValueViewModel<SelectedSelectionValue, bool> viewModel)
        {
            // Passes the change on unchanged to the catalogue group.
            ParentViewModel.DependencyDataChanged(viewModel);
        }

    }
}
