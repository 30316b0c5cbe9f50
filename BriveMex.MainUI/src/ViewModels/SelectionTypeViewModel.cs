/*
 * Ties one selection type to a style by keeping at most one SelectedSelectionValue record for it
 * in the style's SelectedSelectionValues collection. The record is added when a value is first
 * chosen and removed when the choice is cleared. The values offered are filtered by dependency
 * links against the values currently chosen across the whole style. Choosing a value notifies the
 * parent's other selection types whose values depend on the old or new value, and default links
 * select values in them, which can cascade further. Price and color links come from the chosen
 * value.
 */
namespace BriveMex.MainUI.ViewModels
{
    using Common.DataModel.Interfaces;
    using Common.UITelerik.Classes;
    using BriveMex.DataModel.Entities;
    using BriveMex.MainUI.Helpers;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Style = BriveMex.DataModel.Entities.Style;

    public class SelectionTypeViewModel : EntityEditorViewModelBase<SelectionType, StyleViewModel>
    {
        private readonly IDataContext _context;

        private readonly Style _style;

        private SelectedSelectionValue _selectedSelectionValue;

        public bool AllowEmpty { get; }

        SelectedSelectionValue SelectedSelectionValue
        {
            get => _selectedSelectionValue;
            set
            {
                // Only transitions to and from null touch the style's collection; a record never
                // saved (Id 0) is removed without a delete call.
                if (_selectedSelectionValue == null && value != null)
                {
                    _style.SelectedSelectionValues.Add(value);
                }
                else if (_selectedSelectionValue != null && value == null)
                {
                    if (_selectedSelectionValue.Id != 0)
                    {
                        _context.Delete(_selectedSelectionValue);
                    }
                    _style.SelectedSelectionValues.Remove(_selectedSelectionValue);
                }
                _selectedSelectionValue = value;
            }
        }

        public string Text => this.Entity.Name;

        public SelectionValue[] AllSelectedSelectionValues =>
            Entity.SelectionValues.Where(x =>
                x.Links.Count(a => a.IsDependency) == 0 || x.Links.Any(y => y.IsDependency && _style.SelectedSelectionValues.Select(z => z.Value).Contains(y.Target))
            ).ToArray();

        private ColorLinkViewModel _selectedColorLink;

        public List<ColorLinkViewModel> ColorLinks
        {
            get
            {
                // A new list of new view models is built on every read, and reading SelectedItem
                // here may itself auto-select a value.
                List<ColorLinkViewModel> retval = new List<ColorLinkViewModel>();
                if (SelectedItem != null)
                {
                    foreach (var colorLink in SelectedItem.ColorLinks)
                    {
                        retval.Add(new ColorLinkViewModel(this, CommonServices, colorLink, this.SelectedSelectionValue));
                    }
                }
                return retval;
            }
        }

        public ColorLinkViewModel SelectedColorLink
        {
            get => _selectedColorLink;
            set
            {
                _selectedColorLink = value;
                OnPropertyChanged("SelectedColorLink");
                // Choosing a color link also makes this type the parent's selected item.
                this.ParentViewModel.SelectedItem = this;
            }
        }

        public Visibility HasAnyColorLinks => ColorLinks != null && ColorLinks.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        public bool HasAnySelections => AllSelectedSelectionValues.Length > 0;

        public SelectionValue SelectedItem
        {
            get
            {
                // Reading has a side effect: when empty is not allowed and the current choice is
                // missing or no longer offered, the first offered value is assigned through the
                // setter with all its notifications and sibling updates; with nothing offered the
                // current value is returned unchanged.
                if (!AllowEmpty)
                {
                    if (SelectedSelectionValue == null || !this.AllSelectedSelectionValues.Contains(this.SelectedSelectionValue.Value))
                    {
                        if (HasAnySelections)
                        {
                            this.SelectedItem = this.AllSelectedSelectionValues[0];
                        }
                    }
                }
                return SelectedSelectionValue?.Value;
            }
            set
            {
                var oldValue = this.SelectedSelectionValue?.Value;
                if (SelectedSelectionValue == null)
                {
                    // Assigning through the property adds the new record to the style's
                    // collection.
                    SelectedSelectionValue = new SelectedSelectionValue();
                    SelectedSelectionValue.Style = this._style;
                    this.SelectedSelectionValue.SelectedColors = new List<SelectedSelectionValueColor>();
                }
                // A null value clears the record and removes it from the style when empty is
                // allowed or nothing is offered; otherwise the record stays and stores the value
                // as given, even null.
                if (value == null && (AllowEmpty || (SelectedSelectionValue != null && AllSelectedSelectionValues.Contains(value)) || !HasAnySelections))
                {
                    SelectedSelectionValue = null;
                }
                else
                {
                    this.SelectedSelectionValue.Value = value;
                }

                foreach (var type in this.ParentViewModel.SelectedSelectionValues.Where(x => x != this))
                {
                    // A sibling is affected when any of its values depends on the new or old
                    // value, because its offered list may have changed.
                    bool found = type.Entity.SelectionValues.Any(x => x.Links.Any(y => y.IsDependency && (y.Target == value || y.Target == oldValue)));
                    if (found)
                    {
                        type.OnPropertyChanged(nameof(AllSelectedSelectionValues));
                        type.OnPropertyChanged(nameof(HasAnySelections));
                    }
                    bool foundDefaultAndTriggered = false;
                    // A default link whose source is the new value selects its target in the
                    // sibling, but only if that target is currently offered there.
                    var otherDefault = type.Entity.SelectionValues.FirstOrDefault(x => x.LinksTarget.Any(y => y.IsDefault && y.Source == value));
                    if (otherDefault != null && type.AllSelectedSelectionValues.Contains(otherDefault))
                    {
                        type.SelectedItem = otherDefault;
                        foundDefaultAndTriggered = true;
                    }
                    // Without a default selection, re-raising SelectedItem lets the sibling's
                    // getter re-check its choice and auto-select if needed.
                    if (found && !foundDefaultAndTriggered)
                    {
                        type.OnPropertyChanged("SelectedItem");
                    }
                }
                OnPropertyChanged("SelectedItem");
                OnPropertyChanged("Price");
                OnPropertyChanged("ColorLinks");
                OnPropertyChanged("HasAnyColorLinks");
            }
        }

        public string Price
        {
            get
            {
                if (SelectedSelectionValue == null)
                {
                    return null;
                }
                // A fixed price takes precedence over the price group name and is formatted with
                // ToString.
                if (SelectedSelectionValue.Value.FixedPrice.HasValue)
                {
                    return SelectedSelectionValue.Value.FixedPrice.Value.ToString();
                }
                else
                {
                    return SelectedSelectionValue.Value.PriceGroupName;
                }
            }
        }

        public SelectionTypeViewModel(StyleViewModel parent, CommonUiServices commonServices, IDataContext context, Style style, SelectionType selectionType, bool allowEmpty) : base(parent, commonServices, selectionType)
        {
            this._context = context;
            this.AllowEmpty = allowEmpty;
            if (selectionType.SelectionValues == null)
            {
                // Loading under a lock on the context serializes it with any other code locking
                // the same context.
                lock (context)
                {
                    selectionType.LoadSelectionValues(context);
                }
            }
            this._style = style;
            // ToDictionary throws if two values share an Id.
            var values = selectionType.SelectionValues.ToDictionary(x => x.Id, x => x);
            foreach (var selected in _style.SelectedSelectionValues)
            {
                // Only the first record whose ValueId belongs to this type is taken; it goes
                // straight into the field so the setter doesn't add it to the collection again,
                // and its Value is pointed at the instance from the loaded list.
                if (values.ContainsKey(selected.ValueId))
                {
                    this._selectedSelectionValue = selected;
                    _selectedSelectionValue.Value = values[selected.ValueId];
                    break;
                }
            }
        }
    }
}
