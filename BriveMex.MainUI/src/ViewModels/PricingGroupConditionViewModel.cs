/*
 * Edits one PricingGroupCondition in a popup through cascading choices. The chosen fusion
 * catalogue fills the selection-type and primary-type lists; each selected type then fills its
 * value or secondary-type list, and every such list starts with an empty wrapper that means "no
 * choice". ViewModelFromEntity copies the entity into backing fields once, in the constructor.
 * EntityFromViewModel copies them back when OK runs. Cancel awaits a minor refresh and then closes
 * with a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Common.DataModel.Interfaces;
using BriveMex.DataModel.Models;
using Common.UI;
using Common.UI.Collections;
using Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils.Extensions;

namespace BriveMex.MainUI.ViewModels
{
	public class PricingGroupConditionViewModel : EntityEditorViewModelBase<PricingGroupCondition, PricingGroupConditionManagerViewModel>
	{
		/// <summary>
		/// The getter is private, so outside code can only supply the context; every lookup query
		/// and the attach calls in EntityFromViewModel go through it.
		/// </summary>
		public IDataContext Context { private get; set; }

		public DelegateCommand OkCommand { get; private set; }
		public DelegateCommand CancelCommand { get; private set; }

		#region -- Private Properties --

		private string _okButtonText;

		// Collection of objects
		private ObservableCollectionEx<PricingGroup> _pricingGroups;
		/// <summary>
		/// Holds only fusion catalogues that have at least one non-archived catalogue, in name
		/// order, as loaded in ViewModelFromEntity.
		/// </summary>
		private ObservableCollectionEx<FusionCatalogue> _fusionCatalogues;
		private ObservableCollectionEx<string> _reportCategories;
		private ObservableCollectionEx<EntityWrapper<SelectionType>> _selectionTypes;
		private ObservableCollectionEx<EntityWrapper<SelectionValue>> _selectionValues;

		// Presentation values
		private string _description;
		private PricingGroup _pricingGroup;
		private FusionCatalogue _fusionCatalogue;
		/// <summary>
		/// Kept unsigned and converted to and from the entity's int with plain casts. In the
		/// default unchecked context a stored -1 reads as 4294967295 and is written back as -1.
		/// </summary>
		private uint _generalNumber;
		private ReportCategory _reportCategory;
		private EntityWrapper<SelectionType> _selectionType;
		private EntityWrapper<SelectionValue> _selectionValue;
		/// <summary>
		/// These four wrappers are built once with a null key and reused as the first entry of
		/// every rebuilt list. The list lookups can therefore find the same instance again, and a
		/// null key turns into a null id on save.
		/// </summary>
		private readonly EntityWrapper<SelectionType> _emptySelectionType;
		private readonly EntityWrapper<SelectionValue> _emptySelectionValue;

		private string _title;

		private string _orderCode;

		private ObservableCollectionEx<EntityWrapper<PrimaryType>> _primaryTypes;
		private EntityWrapper<PrimaryType> _primaryType;
		private readonly EntityWrapper<PrimaryType> _emptyPrimaryType;
		private ObservableCollectionEx<EntityWrapper<SecondaryType>> _secondaryTypes;
		private EntityWrapper<SecondaryType> _secondaryType;
		private readonly EntityWrapper<SecondaryType> _emptySecondaryType;

		#endregion

		#region Properties
		public string OkButtonText
		{
			get { return _okButtonText; }
			set { _okButtonText = value; OnPropertyChanged(nameof(OkButtonText)); }
		}
		public string Description
		{
			get => _description;
			set {_description = value; OnPropertyChanged(nameof(Description));}
		}
		public ObservableCollectionEx<PricingGroup> PricingGroups
		{
			get => _pricingGroups;
			set { _pricingGroups = value; OnPropertyChanged(nameof(PricingGroups)); }
		}
		public PricingGroup PricingGroup
		{
			get => _pricingGroup;
			set {_pricingGroup = value; OnPropertyChanged(nameof(PricingGroup));}
		}
		public ObservableCollectionEx<FusionCatalogue> FusionCatalogues
		{
			get => _fusionCatalogues;
			// The selected catalogue is cleared before the list is swapped. Its setter runs
			// UpdateTypes(false), so all type lists and selections fall back to their empty state.
			set { FusionCatalogue = null; _fusionCatalogues = value; OnPropertyChanged(nameof(FusionCatalogues)); }
		}
		public FusionCatalogue FusionCatalogue
		{
			get => _fusionCatalogue;
			// Changing the catalogue rebuilds all type lists and drops any type chosen for the
			// previous catalogue.
			set { _fusionCatalogue = value; UpdateTypes(false); OnPropertyChanged(nameof(FusionCatalogue)); }
		}
		public string OrderCode
		{
			get => _orderCode;
			set { _orderCode = value; OnPropertyChanged(nameof(OrderCode)); }
		}
		/// <summary>
		/// For unknown reasons the textbox to input order qty goes a little hiccups when an int is provided directly.
		/// For this reason I use a string here.
		/// </summary>
		public string GeneralNumberStr
		{
			// Zero is shown as an empty box. The setter discards its input, so the number reaches
			// the model only through GeneralNumber.
			get => _generalNumber != 0 ? _generalNumber.ToString() : "";
			set { }
		}
		public uint GeneralNumber
		{
			get => _generalNumber; set { _generalNumber = value; OnPropertyChanged(nameof(GeneralNumber)); }
		}
		public ObservableCollectionEx<string> ReportCategories
		{
			get => _reportCategories;
			set { _reportCategories = value; OnPropertyChanged(nameof(ReportCategories)); }
		}
		public string ReportCategory
		{
			// Zero is shown as an empty string, matching the blank first entry of
			// ReportCategories.
			get => _reportCategory != 0 ? _reportCategory.ToString() : "";
			set
			{
				// An empty or unknown name fails to parse and stores 0. Enum.TryParse also accepts
				// numeric text, so "2" stores the member whose value is 2.
				if (Enum.TryParse(value, out ReportCategory category))
					_reportCategory = category;
				else
					_reportCategory = 0;

				OnPropertyChanged(nameof(ReportCategory));
			}
		}
		/// <summary>
		/// Read straight from the entity, with no backing field and no change notification.
		/// </summary>
		public int Priority => Entity.Priority;
		public ObservableCollectionEx<EntityWrapper<SelectionType>> SelectionTypes
		{
			get => _selectionTypes;
			set 
			{ 
				_selectionTypes = value; 
				OnPropertyChanged(nameof(SelectionTypes));
				// Clearing the selection also runs the SelectionType setter, which rebuilds
				// SelectionValues as a list holding only the empty wrapper.
				SelectionType = null;
			}
		}
		public EntityWrapper<SelectionType> SelectionType
		{
			get => _selectionType;
			// GetSelectionValues reads SelectionType, so the field must be assigned before the
			// values are rebuilt.
			set {_selectionType = value; SelectionValues = GetSelectionValues(); OnPropertyChanged(nameof(SelectionType));}
		}
		public ObservableCollectionEx<EntityWrapper<SelectionValue>> SelectionValues
		{
			get => _selectionValues;
			set 
			{ 
				// Cleared first so that the selected value never points outside the new list.
				SelectionValue = null;
				_selectionValues = value; 
				OnPropertyChanged(nameof(SelectionValues)); 
			}
		}
		public EntityWrapper<SelectionValue> SelectionValue
		{
			get => _selectionValue;
			set {_selectionValue = value; OnPropertyChanged(nameof(SelectionValue));}
		}
		public ObservableCollectionEx<EntityWrapper<PrimaryType>> PrimaryTypes
		{
			get => _primaryTypes;
			set
			{
				_primaryTypes = value;
				OnPropertyChanged(nameof(PrimaryTypes));
				// Clearing the primary type also runs its setter, which rebuilds SecondaryTypes as
				// a list holding only the empty wrapper.
				PrimaryType = null;
			}
		}
		public EntityWrapper<PrimaryType> PrimaryType
		{
			get => _primaryType;
			set {_primaryType = value; SecondaryTypes = GetSecondaryTypes(); OnPropertyChanged(nameof(PrimaryType));}
		}
		public ObservableCollectionEx<EntityWrapper<SecondaryType>> SecondaryTypes
		{
			get => _secondaryTypes;
			set {_secondaryTypes = value; OnPropertyChanged(nameof(SecondaryTypes));}
		}
		public EntityWrapper<SecondaryType> SecondaryType
		{
			get => _secondaryType;
			set {_secondaryType = value; OnPropertyChanged(nameof(SecondaryType));}
		}
		public string Title{get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); }}
		#endregion Properties
		public PricingGroupConditionViewModel(PricingGroupConditionManagerViewModel parent, CommonUiServices commonServices,
			IDataContext context) : this(parent, commonServices, context, new PricingGroupCondition()) { SetTextsForCreatePopup(); }
		public PricingGroupConditionViewModel(PricingGroupConditionManagerViewModel parent, CommonUiServices commonServices,
			IDataContext context, PricingGroupCondition condition) : base(parent, commonServices, condition)
		{
			// Only a saved condition (Id above zero) gets the modify texts from the second
			// constructor.
			if (condition.Id > 0)
				SetTextsForModifyPopup();
			_emptySelectionType = new EntityWrapper<SelectionType>(null);
			_emptySelectionValue = new EntityWrapper<SelectionValue>(null);
			_emptyPrimaryType = new EntityWrapper<PrimaryType>(null);
			_emptySecondaryType = new EntityWrapper<SecondaryType>(null);
			Context = context;
			_reportCategories = new ObservableCollectionEx<string>();
			// Enum.GetValues returns the members ordered by value. Blanking the first name makes
			// it line up with the ReportCategory getter, which shows 0 as an empty string.
			Enum.GetValues(typeof(ReportCategory)).Cast<ReportCategory>().ToList()
				.ForEach(x => _reportCategories.Add(x.ToString()));
			_reportCategories[0] = "";
			OkCommand = new DelegateCommand((object parameter) => OkCommand_Executed(parameter), (object parameter) => OkCommand_CanExecute(parameter));
			CancelCommand = new DelegateCommand((object parameter) => CancelCommand_Executed(parameter));
			Commands.AddRange(new[] {OkCommand, CancelCommand});
			IsAutoInvalidateEnabled = true;
			// The override returns an already completed task, so Wait does not block here.
			ViewModelFromEntity(Context, false).Wait();
		}

		private void SetTextsForCreatePopup()
		{
			Title = GetTranslation.NewPricingGroupCondition;
			OkButtonText = GetTranslation.Create;
		}
		private void SetTextsForModifyPopup()
		{
			Title = GetTranslation.PricingGroupCondition;
			OkButtonText = GetTranslation.Save;
		}

		#region Utilities
		protected override Task<PricingGroupCondition> ViewModelFromEntity(IDataContext context, bool minorRefresh)
		{
			// Pricing groups marked as category-only are left out of the choices.
			_pricingGroups = new ObservableCollectionEx<PricingGroup>(Context.GetQuery<PricingGroup>().Where(x => !x.IsCategoryOnly));

			_fusionCatalogues = new ObservableCollectionEx<FusionCatalogue>(Context.GetQuery<FusionCatalogue>()
				.Include(x => x.Catalogues)
				.OrderBy(x => x.Name)
				.Where(x => x.Catalogues.Any(y => !y.IsArchived)));

			// Backing fields are written directly because the FusionCatalogue setter would call
			// UpdateTypes(false) and clear the stored type choices.
			_description = Entity.Description;
			_pricingGroup = Entity.PricingGroup;
			_fusionCatalogue = Entity.UniqueCatalogue;
			_generalNumber = (uint)Entity.GeneralNumber;
			_reportCategory = Entity.ReportCategory;
			_orderCode = Entity.OrderCodeRegex;
			// Rebuilds the type lists for the entity's catalogue while leaving the selections to
			// the lines below.
			UpdateTypes(true);
			// The empty wrapper comes first and has a null key. If the entity has no DltTypeId,
			// the null-to-null match picks the empty entry rather than leaving the selection
			// unset.
			_selectionType = SelectionTypes.FirstOrDefault(x => x.Key?.DltTypeId == Entity.DltTypeId);
			// Must follow the line above, because GetSelectionValues filters on the selection type
			// just restored. The same order applies to the primary and secondary types below.
			_selectionValues = GetSelectionValues();
			_selectionValue = SelectionValues.FirstOrDefault(x => x.Key?.DltEntryId == Entity.DltEntryId);
			_primaryType = PrimaryTypes.FirstOrDefault(x => x.Key?.FusionId == Entity.PrimaryTypeFusionId);
			_secondaryTypes = GetSecondaryTypes();
			_secondaryType = SecondaryTypes.FirstOrDefault(x => x.Key?.FusionId == Entity.SecondaryTypeFusionId);

			// Raised once after all fields are filled, since none of the direct field writes above
			// sent a notification.
			OnPropertyChanged(new List<string>(), null, true);
			return Task.FromResult(Entity);
		}

		protected override PricingGroupCondition EntityFromViewModel(IDataContext context)
		{
			// The selected pricing group and catalogue come from queries on Context. They are
			// passed to AttachIfNeeded before being set as the entity's references.
			Context.AttachIfNeeded(_pricingGroup);
			Context.AttachIfNeeded(_fusionCatalogue);

			Entity.Description = _description;
			Entity.PricingGroup = _pricingGroup;
			Entity.UniqueCatalogue = _fusionCatalogue;
			Entity.GeneralNumber = (int)_generalNumber;
			Entity.ReportCategory = _reportCategory;
			Entity.OrderCodeRegex = _orderCode;
			// An empty wrapper or no selection gives a null id through the null-conditional chain.
			// The same holds for the next three ids.
			Entity.DltTypeId = _selectionType?.Key?.DltTypeId;
			Entity.DltEntryId = _selectionValue?.Key?.DltEntryId;
			Entity.PrimaryTypeFusionId = _primaryType?.Key?.FusionId;
			Entity.SecondaryTypeFusionId = _secondaryType?.Key?.FusionId;
			return Entity;
		}

		/// <param name="intialize">If you are initializing the view model, keep the selected value of the DLT and C&amp;C.
		/// Otherwise, you should reset this so that the TypesID for one catalogue do not apply to the wrong catalogue!</param>
		private void UpdateTypes(bool intialize)
		{
			// Each call builds new lists that start with the shared empty wrapper, so a catalogue
			// with no types still offers the blank choice.
			ObservableCollectionEx<EntityWrapper<SelectionType>> sts = new ObservableCollectionEx<EntityWrapper<SelectionType>>();
			sts.Add(_emptySelectionType);
			ObservableCollectionEx<EntityWrapper<PrimaryType>> pts = new ObservableCollectionEx<EntityWrapper<PrimaryType>>();
			pts.Add(_emptyPrimaryType);
			// Types are read from the catalogue's latest active version only. Without one, both
			// lists keep just the empty entry.
			if (FusionCatalogue != null && FusionCatalogue.LatestActiveCatalogue != null)
			{
				List<SelectionType> selTypes = Context.GetQuery<SelectionType>()
					.Where(x => x.FusionCatalogueId == FusionCatalogue.LatestActiveCatalogue.Id).OrderBy(x => x.SortSequence).ToList();
				sts.AddRange(selTypes.ToEntityWrapper());
				List<PrimaryType> priTypes = Context.GetQuery<PrimaryType>()
					.Where(x => x.FusionCatalogueVersionId == FusionCatalogue.LatestActiveCatalogue.Id).OrderBy(x => x.FusionId).ToList();
				pts.AddRange(priTypes.ToEntityWrapper());
			}

			// When changing the catalogue in the editor, reset the types.
			if (!intialize)
			{
				// Going through the setters clears SelectionType and PrimaryType, which in turn
				// cascades into their value lists.
				SelectionTypes = sts;
				PrimaryTypes = pts;
				// Rebuilt again once both type selections are null, so each list holds only its
				// empty wrapper.
				SelectionValues = GetSelectionValues();
				SecondaryTypes = GetSecondaryTypes();
			}
			else
			{
				// To not reset the chosen types when launching, assign backing variables directly.
				_selectionType = null;
				// Fields are written directly so that no setter cascade runs. ViewModelFromEntity
				// then restores the selections from the entity ids.
				_selectionTypes = sts;
				_primaryType = null;
				_primaryTypes = pts;
				OnPropertyChanged(nameof(SelectionType));
				OnPropertyChanged(nameof(SelectionTypes));
				OnPropertyChanged(nameof(PrimaryType));
				OnPropertyChanged(nameof(PrimaryTypes));
			}
		}

		private ObservableCollectionEx<EntityWrapper<SelectionValue>> GetSelectionValues()
		{
			if (SelectionType != null)
			{
				// Values are matched on the chosen wrapper's Id and sorted by Value, and the empty
				// wrapper is put at the head.
				List <EntityWrapper<SelectionValue>> selVals = Context.GetQuery<SelectionValue>()
					.Where(x => x.SelectionTypeId == SelectionType.Id).OrderBy(x => x.Value).ToList().ToEntityWrapper();
				selVals.Insert(0, _emptySelectionValue);
				return new ObservableCollectionEx<EntityWrapper<SelectionValue>>(selVals);
			}

			// With no type chosen, the list offers only the blank entry.
			return new ObservableCollectionEx<EntityWrapper<SelectionValue>>() { _emptySelectionValue };
		}

		private ObservableCollectionEx<EntityWrapper<SecondaryType>> GetSecondaryTypes()
		{
			var emptyCollection = new ObservableCollectionEx<EntityWrapper<SecondaryType>>();
			emptyCollection.Add(_emptySecondaryType);
			// With a primary type, its secondary types are appended in FusionId order after the
			// empty wrapper. Otherwise the list keeps only the blank entry.
			if (PrimaryType != null)
			{
				List<SecondaryType> priTypes = Context.GetQuery<SecondaryType>()
					.Where(x => x.PrimaryTypeId == PrimaryType.Id).OrderBy(x => x.FusionId).ToList();
				emptyCollection.AddRange(priTypes.ToEntityWrapper());
				return emptyCollection;
			}

			return emptyCollection;
		}
		#endregion

		#region What to display
		public override String ToString()
		{
			// A non-empty description replaces the generated summary.
			if (!string.IsNullOrEmpty(Description))
				return Description;

			// Show something like: "Order code = Catalog.General number.ReportCategory.Category:Type (any value), any value"
			StringBuilder sb = new StringBuilder();
			bool isFirst = true;

			sb.AppendFormatWithCommas(FusionCatalogue, ref isFirst, x => x != null, "{0}", x => x.ToString());
			sb.AppendFormatWithCommas(GeneralNumber, ref isFirst, x => x != 0, "{0}", x => x.ToString());
			sb.AppendFormatWithCommas(ReportCategory, ref isFirst, x => !string.IsNullOrEmpty(x), "{0}", x => x.ToString());
			sb.AppendFormatWithCommas(SelectionType, ref isFirst, x => x != null, "{0}", x => x.Text);
			// Resetting the flag treats the selection value as a first item again. It is therefore
			// appended as " (value)" right after the type, not as a separate comma item.
			isFirst = true;
			sb.AppendFormatWithCommas(SelectionValue, ref isFirst, x => x != null, " ({0})", x => x.Text);
			// The order code follows with the flag as the value left it. A null code is skipped,
			// but an empty string passes the check.
			sb.AppendFormatWithCommas(OrderCode, ref isFirst, x => x != null, "{0}", x => x);
			return sb.ToString();
		}

		protected async void CancelCommand_Executed(object parameter)
		{
			// The refresh is awaited before the result is set and the popup closed. Because the
			// method is async void, callers cannot await it or catch its exceptions.
			await Refresh(minorRefresh: true);
			SetTextsForModifyPopup();
			DialogResult = false;
			Close();
		}

		protected void OkCommand_Executed(object parameter)
		{
			// Copies the edits into Entity before closing. The modify texts are then set because
			// the condition now counts as existing for the next time the popup opens.
			EntityFromViewModel(Context);
			SetTextsForModifyPopup();
			DialogResult = true;
			Close();
		}

		protected bool OkCommand_CanExecute(object parameter)
		{
			// OK stays disabled until both a catalogue and a pricing group are chosen. The other
			// fields may stay empty.
			return FusionCatalogue != null && PricingGroup != null;
		}
		#endregion What to display
	}
}
