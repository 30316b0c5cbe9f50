/*
 * Builds one group of designs that share the same set of other selection values, with one checkbox
 * per value and a struck-through label for each disabled design. Disabling works through an id
 * list: Designs filters AllDesigns against it, and the enable/disable calls reset DesignText to
 * refresh the label and the parent's AnyDesignGroups. Checkbox changes come back through a weak
 * event handler, and they are passed to the parent only for values that have dependency links.
 */
using Common.DataModel.Models;
using Common.UI.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace BriveMex.MainUI.ViewModels
{
    public class DesignGroupViewModel : EntityEditorViewModelBase<EntityBase, SelectionValueGroupViewModel>
    {
        /// <summary>
        /// Ids switched off by DisabledDesignId; the designs themselves stay in AllDesigns so they
        /// can still be shown struck through.
        /// </summary>
        private List<int> _disabledDesignIds;

        public bool AnyDesigns
        {
            get { return Designs.Length != 0; }
        }

        public Design[] AllDesigns { get; }

        public Design[] Designs
        {
            // Recomputed on every read, so callers always see the current disabled list.
            get { return AllDesigns.Where(x => !_disabledDesignIds.Contains(x.Id)).ToArray(); }
        }

        public List<KeyValueViewModel<SelectedSelectionValue, bool>> CheckBoxes { get; }

        public List<Inline> DesignText
        {
            get
            {
                List<Inline> result = new List<Inline>();

                foreach (Design d in AllDesigns)
                {
                    Run r = new Run(d.Name);

                    // Designs is rebuilt here on every iteration; its elements are the same
                    // instances as AllDesigns, so a disabled design is one missing from it.
                    if (!Designs.Contains(d))
                    {
                        r.TextDecorations = new System.Windows.TextDecorationCollection { new System.Windows.TextDecoration(System.Windows.TextDecorationLocation.Strikethrough, null, 0, System.Windows.TextDecorationUnit.FontRecommended, System.Windows.TextDecorationUnit.FontRecommended) };
                    }

                    result.Add(r);
                }

                return result;
            }
            // The assigned value is ignored; assigning anything, null included, only raises
            // DesignText and makes the parent raise AnyDesignGroups.
            set
            {
                OnPropertyChanged(nameof(DesignText));
                ParentViewModel.AnyDesignGroups = true;
            }
        }

        public List<SelectedSelectionValue> Values { get; private set; }

        public DesignGroupViewModel(SelectionValueGroupViewModel parent, CommonUiServices commonServices, Design[] designs, List<SelectedSelectionValue> uniqueValues) : base(parent, commonServices, 0)
        {
            _disabledDesignIds = new List<int>();
            Values = uniqueValues;
            AllDesigns = designs;

            // Label for a checkbox: the value text, then its color names in brackets, e.g. a value
            // "XL" with colors Navy and White gives "XL (Navy, White)", and with no colors just
            // "XL".
            var valueText = new Func<SelectedSelectionValue, bool, string>((key, value) =>
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(key.Value.Value);

                if (key.SelectedColors.Count > 0)
                {
                    sb.AppendFormat(" ({0})", string.Join(", ", key.SelectedColors.Select(x => x.Color.Name)));
                }
                return sb.ToString();
            });

            CheckBoxes = new List<KeyValueViewModel<SelectedSelectionValue, bool>>();

            foreach (var selectedSelectionValue in uniqueValues)
            {
                // Each checkbox starts checked (true).
                KeyValueViewModel<SelectedSelectionValue, bool> singleCheckbox = new KeyValueViewModel<SelectedSelectionValue, bool>(this, commonServices, selectedSelectionValue, true, valueText);
                CheckBoxes.Add(singleCheckbox);
                // A weak subscription, so the checkbox's event does not keep this view model
                // alive.
                WeakEventManager<KeyValueViewModel<SelectedSelectionValue, bool>, EventArgs<KeyValueViewModel<SelectedSelectionValue, bool>>>.AddHandler(singleCheckbox, nameof(singleCheckbox.ValueChanged), DependencyDataChanged);
            }

            // AnyDesigns raises no notification of its own; it is chained to DesignText, the
            // property that the enable/disable methods raise.
            AddPropertyChain(nameof(DesignText), new[] { nameof(AnyDesigns) });
        }

        public void DisabledDesignId(int id)
        {
            // Disabling an id twice does nothing and raises no refresh.
            if (!_disabledDesignIds.Contains(id))
            {
                _disabledDesignIds.Add(id);
                DesignText = null;
            }
        }

        public void EnableDesignId(int id)
        {
            // Only ids that were disabled are removed and refreshed.
            if (_disabledDesignIds.Contains(id))
            {
                _disabledDesignIds.Remove(id);
                DesignText = null;
            }
        }

        private void DependencyDataChanged(object sender, EventArgs<KeyValueViewModel<SelectedSelectionValue, bool>> e)
        {
            var model = e.Parameter;

            // Changes to values without any dependency link stop here.
            if (model.Key.Value.Links.Count(x => x.IsDependency) > 0)
            {
                ParentViewModel.DependencyDataChanged(model);
            }
        }
    }
}
