/*
 * Backs the editing of one design record in the WPF UI. It loads the entity with its units,
 * apartments, tags, image and custom fields into bindable properties, and it copies edited values
 * back onto a tracked entity when the base class saves. Setters raise change notifications and
 * stamp UpdatedDate. Setters that change the quantity also start a background pricing refresh on
 * the MainViewModel. OpenInFusion runs the external editing round trip: it locks the design,
 * writes the stored rom file to a temp path and builds the opened, saved and closed script XML.
 * While Fusion runs it listens on three pipes, whose callbacks fill LatestDataFromFusion keyed by
 * room file path; afterwards it imports that data, stores the file back and refreshes.
 */
using BriveMex.DataModel.Models;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.Collections;
using Common.UI.PriceEditor;
using Common.UITelerik.Dialogs;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;
using ZALRIRO.Common.Utils.Helpers;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Common.FusionUtils;
using Common.FusionUtils.Scripts;
using Common.FusionUtils.Serialized;
using Common.Utils;
using BriveMex.FusionSalesService;
using Style = BriveMex.DataModel.Entities.Style;

namespace BriveMex.MainUI.ViewModels
{
	#region Using directives.

	#endregion

	/// <summary>
	/// The instance passes itself as the first argument to PriceRowProvider in RefreshPricing. Most
	/// state lives in backing fields, so loading code can bypass setter side effects.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Makes viewmodels more readable.")]
	public class DesignViewModel : EntityEditorViewModelBase<Design, DesignManagerViewModel>, IPricingViewModel
	{
		#region Fields

		/// <summary>
		/// Manual quantity. Null means nothing has been entered, and CurrentQuantity reads it as 0.
		/// ViewModelFromEntity writes this field directly, so loading neither starts a pricing
		/// refresh nor stamps UpdatedDate.
		/// </summary>
		private int? _quantity;
		private string _romFileName;
		private Visibility _pictureVisible;
		private List<Apartment> _apartments;
		private ImageSource _image;
		private ObservableCollectionEx<Tag> _allTags;
		private ObservableCollectionEx<Tag> _selectedTags;
		private string _tagSearchText;
		private string _comment;
		private PriceEditorViewModel _priceEditor;
		private CustomFieldValueContainerViewModel _customFieldContainer;
		/// <summary>
		/// Written directly in the constructor and in ViewModelFromEntity, which skips the setter's
		/// notifications and pricing refresh.
		/// </summary>
		protected bool _isAutoQuantity;
		protected string _name;
		private bool _quantitySelectionVisible;
		private DateTime _updatedDate;

		#endregion

		#region Properties

		/// <summary>
		/// The latest data from Fusion.
		/// </summary>
		public Dictionary<string, FusionData> LatestDataFromFusion { get; set; }

		/// <summary>
		/// True, if full refresh has been performed, hence refresh with minorRefresh set to true
		/// doesn't do anything. Only used in debugging.
		/// </summary>
		public bool FullRefreshPerformed { get; private set; }

		/// <summary>
		/// Set-only. It disposes the provider of the current editor when that provider is
		/// IDisposable, then wraps the new provider in a fresh PriceEditorViewModel; the
		/// PriceEditor setter raises the notification.
		/// </summary>
		public PriceRowProvider PriceProvider
		{
			set
			{
				if (_priceEditor != null)
				{
					if (_priceEditor.Provider is IDisposable disposable)
						disposable.Dispose();
				}

				PriceEditor = new PriceEditorViewModel(value);
			}
		}

		public PriceEditorViewModel PriceEditor
		{
			get => _priceEditor;
			set
			{
				_priceEditor = value;
				OnPropertyChanged("PriceEditor");
			}
		}

		/// <summary>
		/// Shows Warning when there are no units, when the effective quantity is 0, or when a
		/// manual quantity differs from a nonzero apartment count. For example, manual Quantity 4
		/// with 3 apartments gives Warning, while manual Quantity 4 with no apartments gives Ok if
		/// units exist.
		/// </summary>
		public Uri StateIcon
		{
			get
			{
				if (Units.Count == 0 || CurrentQuantity == 0 || (!IsAutoQuantity && AutoQuantity > 0 &&
					AutoQuantity != Quantity))
				{
					return Icons.Warning;
				}

				return Icons.Ok;
			}
		}

		/// <summary>
		/// The setter stamps UpdatedDate with the current time. Name is also one of the
		/// AutoSaveProperties registered in the constructor.
		/// </summary>
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				OnPropertyChanged("Name");
				UpdatedDate = DateTime.Now;
			}
		}

		public DateTime? ModifiedDate => Entity?.ModifiedDate;

		/// <summary>
		/// Like Name, this setter stamps UpdatedDate. EntityFromViewModel writes it back only when
		/// the design has a rom file.
		/// </summary>
		public string RomFileName
		{
			get => _romFileName;
			set
			{
				_romFileName = value;
				OnPropertyChanged("RomFileName");
				UpdatedDate = DateTime.Now;
			}
		}

		/// <summary>
		/// True, if the license for the project version is enabled.
		/// </summary>
		public bool QuantitySelectionVisible
		{
			get => _quantitySelectionVisible;

			set
			{
				_quantitySelectionVisible = value;
				OnPropertyChanged("QuantitySelectionVisible");
			}
		}

		/// <summary>
		/// Starts as an empty collection, so Count and the Sum-based totals return 0 before
		/// anything is loaded.
		/// </summary>
		private ObservableCollectionEx<Unit> _units = new ObservableCollectionEx<Unit>();
		public ObservableCollectionEx<Unit> Units
		{
			get => _units;

			set
			{
				_units = value;

				// When this design is among the parent's selected items, the parent's
				// SelectedUnits is reset along with the replaced collection.
				if (ParentViewModel.SelectedItems.Contains(this))
					ParentViewModel.SelectedUnits = null;

				OnPropertyChanged("Units");
			}
		}

		/// <summary>
		/// A single entry that pairs the effective quantity with all units of this design.
		/// </summary>
		public List<UnitsWithQuantity> UnitsWithQuantity =>
			new List<UnitsWithQuantity>
			{
				new UnitsWithQuantity(CurrentQuantity, Units)
			};

		/// <summary>
		/// These totals are summed over Units; an empty collection gives 0. The constructor's
		/// AddPropertyChain links three of them to "Units". A unit without a UnitType counts 0
		/// install units.
		/// </summary>
		public double CubicMeters => Units.Sum(x => x.CubicMeters);

		public double InstallUnitQty => Units.Select(x => x.UnitType?.InstallUnits ?? 0).Sum();

		public decimal ListPrice => Units.Select(x => x.UnitPrice).Sum();

		public int ItemCatalogueRowCount => Units.Count;

		/// <summary>
		/// The pricing refresh is started with Task.Run and is not awaited, so the setter returns
		/// before pricing completes.
		/// </summary>
		public int? Quantity
		{
			get => _quantity;

			set
			{
				_quantity = value;
				OnPropertyChanged("Quantity");
				OnPropertyChanged("AutoQuantityStr");
				Task.Run(async () =>
				{
					await GetParentOfType<MainViewModel>().RefreshPricing();
				});
				UpdatedDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Counts list entries, not distinct apartments. ViewModelFromEntity adds one entry per
		/// ApartmentDesign row, so an apartment linked twice counts 2.
		/// </summary>
		public int AutoQuantity
		{
			get
			{
				if (Apartments == null)
					return 0;

				return Apartments.Count;
			}
		}

		/// <summary>
		/// Current quantity of the design, which is the manually input or automatically
		/// inferred quantity.
		/// </summary>
		public int CurrentQuantity
		{
			// Example: in auto mode with 3 apartment entries this gives 3; in manual mode with
			// Quantity null it gives 0, and with Quantity 7 it gives 7.
			get
			{
				if (IsAutoQuantity)
					return AutoQuantity;

				if (Quantity == null)
					return 0;
				return Quantity.Value;
			}
		}

		/// <summary>
		/// Concatenates AutoQuantity into a fixed label; with 3 apartment entries the label ends in
		/// "3 kpl".
		/// </summary>
		public string AutoQuantityStr => "Automaattinen, " + AutoQuantity + " kpl";

		public bool IsAutoQuantity
		{
			get => _isAutoQuantity;

			set
			{
				// A refresh is only started when the mode actually changes; assigning the current
				// value again only re-raises notifications and stamps UpdatedDate.
				bool callPricingUpdate = false;
				if (value != _isAutoQuantity)
					callPricingUpdate = true;

				_isAutoQuantity = value;
				OnPropertyChanged("IsAutoQuantity");
				OnPropertyChanged("IsManualQuantity");
				OnPropertyChanged("CurrentQuantity");

				//Call refresh only when IsAutoQuantity is changed to true, since
				// setting "Quantity" performs the refresh when it is manually inputted
				if(callPricingUpdate)
					Task.Run(async () =>
					{
						await GetParentOfType<MainViewModel>().RefreshPricing();
					});

				UpdatedDate = DateTime.Now;
			}
		}

		/// <summary>
		/// True when Quantity should be set manually.
		/// </summary>
		public bool IsManualQuantity
		{
			// The inverse view of _isAutoQuantity. In the setter, value == _isAutoQuantity means
			// the mode flips: for example, auto mode (true) with manual set to true. Unlike the
			// IsAutoQuantity setter, this one leaves UpdatedDate unchanged.
			get => !_isAutoQuantity;
			set
			{
				bool callPricingUpdate = false;
				if (value == _isAutoQuantity)
					callPricingUpdate = true;

				OnPropertyChanged("IsManualQuantity");
				_isAutoQuantity = !value;
				OnPropertyChanged("IsAutoQuantity");
				OnPropertyChanged("CurrentQuantity");


				//Call refresh only when IsAutoQuantity is changed to true, since
				// setting "Quantity" performs the refresh when it is manually inputted
				if (callPricingUpdate)
					Task.Run(async () =>
					{
						await GetParentOfType<MainViewModel>().RefreshPricing();
					});
			}
		}

		/// <summary>
		/// Should the images be visible in the UI. Based on a setting.
		/// </summary>
		public Visibility PictureVisible
		{
			get => _pictureVisible;
			set
			{
				_pictureVisible = value;
				OnPropertyChanged("PictureVisible");
			}
		}

		/// <summary>
		/// Builds one line per house, ordered by house name, in the form "House (x,y)". Each
		/// group's FormGroup result is ordered by NumberInt and joined with commas using each
		/// item's ToString. A null list gives an empty string.
		/// </summary>
		public string ApartmentStr
		{
			get
			{
				if (Apartments != null)
				{
					var params_ = Apartments.GroupBy(a => a.House).OrderBy(a => a.Key.Name);

					StringBuilder builder = new StringBuilder();

					foreach (var group in params_)
					{
						if (builder.Length > 0)
							builder.AppendLine();

						string apartmentGroup =
							string.Join(",", Apartment.FormGroup(group.Select(o => o))
							.OrderBy(x => x.NumberInt).ToList());

						builder.Append($"{group.Key.Name} ({apartmentGroup})");
					}

					return builder.ToString();
				}
				return string.Empty;
			}
		}

		public CustomFieldValueContainerViewModel CustomFieldContainer
		{
			get => _customFieldContainer;
			set
			{
				_customFieldContainer = value;
				OnPropertyChanged("CustomFieldContainer");
				OnPropertyChanged("CustomFieldsVisible");
			}
		}

		/// <summary>
		/// False both when no container has been created yet and when the container holds no
		/// fields.
		/// </summary>
		public bool CustomFieldsVisible => _customFieldContainer != null && _customFieldContainer.CustomFields.Count > 0;

		public ImageSource Image
		{
			get => _image;
			set
			{
				_image = value;
				OnPropertyChanged("Image");
			}
		}

		public string RomFileTempPath { get; set; }

		public BriveMexDesignCom DesignCom { get; set; }

		/// <summary>
		/// The setter replaces the list only when the count differs or some current item is missing
		/// from the new list. For example, [A,B] replaced by [B,A] raises nothing, while [A,B]
		/// replaced by [A,B,B] replaces the list. Same-count lists with different duplicates, such
		/// as [A,A,B] and [A,B,B], also count as unchanged. Pricing is refreshed only in auto mode,
		/// because only then does the apartment count set the quantity.
		/// </summary>
		public List<Apartment> Apartments
		{
			get => _apartments;
			set
			{
				if (_apartments == null ||
				    !_apartments.All(value.Contains) ||
				    _apartments.Count != value.Count)
				{
					_apartments = value;
					OnPropertyChanged("Apartments");
					OnPropertyChanged("ApartmentStr");
					OnPropertyChanged("Quantity");
					OnPropertyChanged("AutoQuantityStr");
					if (IsAutoQuantity)
						Task.Run(async () => { await GetParentOfType<MainViewModel>().RefreshPricing(); });
				}
			}
		}

		public ObservableCollectionEx<Tag> AllTags
		{
			get => _allTags;
			set
			{
				_allTags = value;
				OnPropertyChanged("AllTags");
			}
		}

		public ObservableCollectionEx<Tag> SelectedTags
		{
			get => _selectedTags;
			set
			{
				_selectedTags = value;
				OnPropertyChanged("SelectedTags");
				// WeakEventManager subscribes without the collection holding a strong reference to
				// this view model. SelectedTags_CollectionChanged then turns adds and removes into
				// a SelectedTags notification. Each assignment subscribes to the newly assigned
				// collection.
				WeakEventManager<ObservableCollectionEx<Tag>, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.AddHandler(value,
					"CollectionChanged", SelectedTags_CollectionChanged);
				OnPropertyChanged("SelectedTagsStr");
				UpdatedDate = DateTime.Now;
			}
		}

		public string SelectedTagsStr
		{
			get => Tag.TagsToString(SelectedTags);
		}

		public string TagSearchText
		{
			get => _tagSearchText;
			set
			{
				_tagSearchText = value;
				OnPropertyChanged("TagSearchText");
			}
		}

		public string Comment
		{
			get => _comment;
			set
			{
				_comment = value;
				OnPropertyChanged("Comment");
				UpdatedDate = DateTime.Now;
			}
		}

		public DateTime UpdatedDate
		{
			get => _updatedDate;
			set
			{
				_updatedDate = value;
				OnPropertyChanged("UpdatedDate");
			}
		}

		/// <summary>
		/// Uses the Id of the grandparent view model as the only order id.
		/// </summary>
		public List<int> OrderIds => new List<int> { ParentViewModel.ParentViewModel.Id };

		public int ApartmentCount => Apartments.Count;

		public int ProjectId => ParentViewModel.ProjectId;
		#endregion

		#region Constructors

		/// <summary>
		/// The license check decides whether the quantity mode can be chosen. It also sets the
		/// initial mode: auto only when the ProjectVersion feature is enabled.
		/// </summary>
		public DesignViewModel(DesignManagerViewModel parent, CommonUiServices commonServices, int designId) :
			base(parent, commonServices, designId)
		{
			QuantitySelectionVisible = commonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);


			// Assigned while _isAutoQuantity is still false, so the Apartments setter raises its
			// notifications but starts no pricing refresh.
			Apartments = new List<Apartment>();

			AddPropertyChain("Units", "InstallUnitQty", "ListPrice", "ItemCatalogueRowCount");
			_isAutoQuantity = QuantitySelectionVisible;
			AutoSaveProperties.Add("Name");
			AutoSaveProperties.Add("Quantity");
			AutoSaveProperties.Add("RomFileName");
			AutoSaveProperties.Add("IsAutoQuantity");
			AutoSaveProperties.Add("SelectedTags");
			AutoSaveProperties.Add("Comment");
			AutoSaveProperties.Add("UpdatedDate");
			// Created last so the setter subscribes to an empty collection once the auto-save and
			// invalidation flags are set up.
			SelectedTags = new ObservableCollectionEx<Tag>();
			IsAutoInvalidateEnabled = true;
			InvalidateParent = true;
			IsAutoSaveEnabled = true;

		}

		/// <summary>
		/// Releases the price provider if the view model is finalized without a later PriceProvider
		/// assignment having disposed it.
		/// </summary>
		~DesignViewModel()
		{
			if (PriceEditor?.Provider is IDisposable disposable)
				disposable.Dispose();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the tracked design with its rom file and tags and copies the edited values onto
		/// it. It returns null when no design has this Id. In auto mode the stored Quantity is
		/// cleared to null, so only the flag persists.
		/// </summary>
		protected override Design EntityFromViewModel(IDataContext context)
		{
			var design = context.GetQuery<Design>()
				.Include(o => o.RomFile)
				.Include(o => o.TagDesigns)
				.ThenInclude(x => x.Tag)
				.Where(o => o.Id == Id).FirstOrDefault();

			// This query is not materialized; each FirstOrDefault in the loop below runs against
			// the context. Tags are matched by Text, so the design relation uses tag instances
			// from this context rather than the view model's copies.
			var allTags = context.GetQuery<Tag>()
				.Include(o => o.TagDesigns)
				.ThenInclude(x => x.Design);

			if (design != null)
			{
				if (IsAutoQuantity)
				{
					design.Quantity = null;
					design.IsAutoQuantity = true;
				}
				else
				{
					design.Quantity = Quantity;
					design.IsAutoQuantity = false;
				}
				design.Tags.Clear();
				foreach (Tag tag in SelectedTags)
				{
					var selectedTag = allTags.FirstOrDefault(o => o.Text == tag.Text);
					design.Tags.Add(selectedTag);
				}
				design.Name = Name;
				if(design.RomFile != null)
					design.RomFile.FileName = RomFileName;
				design.Comment = Comment;
				design.UpdatedDate = UpdatedDate;
			}

			return design;
		}

		/// <summary>
		/// A minor refresh loads fewer includes and skips pricing. Once a full refresh has run,
		/// later minor refreshes return the current Entity without touching the database. A minor
		/// refresh before any full refresh still reloads the lightweight data.
		/// </summary>
		protected override Task<Design> ViewModelFromEntity(IDataContext context, bool minorRefresh)
		{
			if (FullRefreshPerformed && minorRefresh)
				return Task.FromResult(Entity);
			if (!minorRefresh)
				FullRefreshPerformed = true;
			Design design = null;
			// A per-user setting that defaults to true when it does not exist yet.
			PictureVisible = Settings.GetExistingOrNew(context, SettingData.GetDesignPreviewImages.Key,
				true, SettingType.User) ? Visibility.Visible : Visibility.Collapsed;
			if (Id > 0)
			{
				IQueryable<Design> designsQuery = context.GetQuery<Design>().Where(o => o.Id == Id)
					.Include(o => o.TagDesigns)
					.ThenInclude(x => x.Tag)
					.Include(o => o.ApartmentsForDesign)
					.ThenInclude(z => z.Apartment.House);
				// Only a full refresh loads the rom file, image and order with the design, and
				// unit types with the units.
				if (!minorRefresh)
				{
					designsQuery = designsQuery
						.Include(o => o.RomFile)
						.Include(o => o.ImageFile)
						.Include(o => o.Order);
				}
				var unitQuery = context.GetQuery<Unit>()
					.Where(x => x.DesignId == Id);
				if (!minorRefresh)
				{
					unitQuery = unitQuery
						.Include(x => x.UnitType);
				}
				var units = unitQuery.ToList();

				if (!minorRefresh)
				{
					// Execute runs these queries so the styles with their FusionCatalogue, and the
					// pricing selection types, are already loaded in this context before the units
					// are used.
					var styleIds = units.Select(x => x.StyleId).Distinct().ToList();
					context.GetQuery<Style>()
						.Where(x => styleIds.Contains(x.Id))
						.Include(x => x.FusionCatalogue)
						.Execute();

					var selectionTypeIds = units
						.Select(x => x.UnitType).Where(x => x.PricingTypeId != null).Select(x => x.PricingTypeId.Value)
						.Distinct().ToList();
					context.GetQuery<SelectionType>()
						.Where(x => selectionTypeIds.Contains(x.Id))
						.Execute();

					//Create styleId to unit lookup to avoid query in the loop, which will result in .NET stackoverflow
					var lookup = units.GroupBy(x => x.StyleId).ToDictionary(x => x.Key, x => x.ToList());
					// For each distinct style, one query fetches the selection values of the
					// pricing types that have a SelectedSelectionValue row for that style. Each
					// unit of that style then gets the first value whose type equals its unit
					// type's PricingTypeId, or null when there is none.
					foreach (var styleId in styleIds)
					{
						var selectedUnits = lookup[styleId];

						var pricingTypeSets = context.GetQuery<SelectionValue>().Where(x =>
							selectionTypeIds.Contains(x.SelectionTypeId) &&
							x.SelectedSelectionValues.Any(y => y.StyleId == styleId)).ToList();
							//SelectedSelectionValue table contains each possible combination option for pricing set, one row per StyleId

						foreach (var selectedUnit in selectedUnits)
						{
							var matchingSelectionValue = pricingTypeSets.FirstOrDefault(x => x.SelectionTypeId == selectedUnit.UnitType.PricingTypeId);
							selectedUnit.PricingTypeValue = matchingSelectionValue;
						}
					}
				}

				design = designsQuery.FirstOrDefault();

				if (design != null)
				{
					// The backing fields are written first so no pricing refresh starts. The Name,
					// RomFileName and Comment setters below stamp UpdatedDate with the current
					// time, which is why UpdatedDate is assigned from the entity last.
					_quantity = design.Quantity;
					_isAutoQuantity = design.IsAutoQuantity;
					Name = design.Name;

					RomFileName = design.RomFile?.FileName;
					Apartments = design.ApartmentsForDesign.Select(x => x.Apartment).ToList();
					// Without the ProjectVersion license, a design stored in auto mode is
					// converted to manual with its current count. For example, 5 apartment entries
					// give Quantity 5, and the Quantity setter starts a pricing refresh.
					if (!IsManualQuantity && !CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion))
					{
						Quantity = CurrentQuantity;
						IsManualQuantity = true;
					}

					if (design.ImageFile != null)
					{
						// Decodes the stored image bytes into an ImageSource; this only happens on
						// a full refresh, because only then is ImageFile included.
						Image = (ImageSource)new ImageSourceConverter().ConvertFrom(design.ImageFile.Data);
					}

					CustomFieldContainer = new CustomFieldValueContainerViewModel(this, CommonServices,
						design.GetCustomFields(context));

					// Loads every tag for the tag picker, not just the ones linked to this design.
					var tags = context.GetQuery<Tag>()
						.Select(o => o)
						.ToList();
					AllTags = new ObservableCollectionEx<Tag>(tags);

					SelectedTags = new ObservableCollectionEx<Tag>(design.Tags);

					Units = new ObservableCollectionEx<Unit>(units);

					Comment = design.Comment;

					UpdatedDate = design.UpdatedDate;
					// A full refresh rebuilds the price provider; a minor refresh keeps the
					// existing one.
					if (!minorRefresh)
						RefreshPricing();
				}
			}

			// All work above is synchronous, so the result is wrapped in a completed task.
			return Task.FromResult(design);
		}

		/// <summary>
		/// Returns true only when the Fusion session and the import succeed. A locked design, a
		/// deleted design or any other exception shows an error dialog and returns false.
		/// </summary>
		public async Task<bool> OpenInFusion(bool useLock, bool saveAndClose = false, bool restoreBackupFiles = true)
		{
			// Script files from an earlier session are removed before new ones are generated.
			// Backup files are restored first unless the caller opts out.
			FusionScriptBase.DeleteAllScriptFiles();

			if (restoreBackupFiles)
				App.RestoreBackupFiles(CommonServices);

			try
			{
				try
				{
					int loggedInUserId = CommonServices.LoginService.LoggedInUser.Id;

					bool success = true;
					//Lock to ensure no-one else is editing this design in Fusion
					using (new EntityLock<Design>(_dataContextFactory, loggedInUserId, this.Id))
					{
						//Get initial room state
						using (var context = _dataContextFactory.GetContext())
						{
							bool isNewFile;
							// An empty path skips the Fusion session, but the refreshes below
							// still run.
							string filePath = SaveRomFile(context, out isNewFile);
							if (!string.IsNullOrEmpty(filePath))
							{
								RoomUpdateInfoXml openedScriptInfo = null;

								// For a new file, the BriveMex design XML is written next to the
								// rom file under the same name with an .xml extension.
								// UpdateRomFile deletes it afterwards.
								if (isNewFile)
								{
									var brivemexDesign = RomFileHelper.GetBriveMexDesignCom(context, this.Id);
									string filePathBriveMex = Path.ChangeExtension(filePath, "xml");
									FusionHelper.WriteDesignComXML(brivemexDesign, filePathBriveMex);
									openedScriptInfo = GetRoomOpenedInfoXmlForNewRoom(filePath, context, saveAndClose);
								}
								else
								{
									openedScriptInfo = GetCurrentRoomInfo(filePath, context, saveAndClose);
								}

								// The executable path is built from the FusionPath setting and a
								// fixed file name.
								string fusionExecutable = Path.Combine(Properties.Settings.Default.FusionPath, "2020 Fusion.exe");

								// A new dictionary is assigned before the pipes start, so
								// callbacks have somewhere to store data and nothing from an
								// earlier session remains.
								LatestDataFromFusion = new Dictionary<string, FusionData>();

								//Listen for units, images saved in Fusion
								FusionPipe<FusionDataObject> fusionDataPipe =
									FusionHelper.StartListeningData(ParentViewModel.FusionDataCallback, _log);

								FusionPipe<FusionUnitsCom> fusionUnitPipe =
									FusionHelper.StartListeningUnits(FusionUnitCallback,
										_log);
								FusionPipe<FusionImageCom> fusionImagePipe =
									FusionHelper.StartListeningImage(FusionImageCallback, _log);

								bool takeImages = Settings.GetExistingOrNew(context,
									SettingData.GetDesignPreviewImages.Key,
									true, SettingType.User);

								// The closed-room script, which carries the image transfer, is
								// generated only when preview images are enabled.
								var roomClosedInfoXml = takeImages ? GetRoomClosedInfoXml(filePath) : null;
								
								// The last delegate stops all three pipes, deletes the saved and
								// closed script files and unlocks the design. When it runs is
								// decided by HandleFusionExceptions.
								success = await RomFileHelper.HandleFusionExceptions(async () =>
									{
										await FusionHelper.EditDesignInFusion(openedScriptInfo, GetRoomSavedInfoXml(filePath), roomClosedInfoXml, 
											fusionExecutable, !saveAndClose, process =>
											{
												App.GetBackupFileParser()
													.WriteLine(_dataContextFactory, Id, filePath);
												ParentViewModel.Process = process;
											});
									}, _dialogService,
									() =>
									{
										fusionDataPipe.StopListening();
										fusionUnitPipe.StopListening();
										fusionImagePipe.StopListening();

										File.Delete(FusionScriptBase.GetRoomSavedScriptFile());

										if (roomClosedInfoXml != null)
											File.Delete(FusionScriptBase.GetRoomClosedScriptFile());

										//If failed operation, unlock design
										EntityLock<Design>.UnlockEntity(_dataContextFactory, Id);
									});

								// Import runs before UpdateRomFile because UpdateRomFile deletes
								// the temp rom file and its side XML.
								if (success)
								{
									var importer = new ImportFromFusion(this);

									await importer.ImportFusionData(false);

									UpdateRomFile(context, filePath);
								}
							}

							// A minor refresh is enough here, since the full data was loaded
							// earlier and the import updates the view model.
							await Refresh(minorRefresh: true, useLock: useLock);

							await GetParentOfType<MainViewModel>()
								.RefreshPricing();
						}
						
					}

					return success;
				}
				catch (EntityLockedException exception)
				{
					string message =
						string.Format(GetTranslation.UserIsAlreadyEditingDesignFormat,
							exception.User.Username);
					CommonServices.DialogService.ShowErrorDialog(message);
				}
				catch (EntityDeletedException)
				{
					CommonServices.DialogService.ShowErrorDialog(GetTranslation
						.DesignHasAlreadyBeenDeleted);
				}

			}
			catch (Exception exception)
			{
				_dialogService.ShowErrorDialog(exception);
			}

			return false;
		}

		/// <summary>
		/// Marks the room as new. With saveAndClose the room is not opened for editing and Fusion
		/// exits at the end, so the file is produced without user interaction.
		/// </summary>
		public RoomUpdateInfoXml GetRoomOpenedInfoXmlForNewRoom(string romFilePath,
			IDataContext context, bool saveAndClose = false)
		{
			var openInfo = new RoomUpdateInfoXml();

			openInfo.NewRoom = true;

			if (saveAndClose)
			{
				openInfo.OpenRoomForEdit = false;
				openInfo.ExitFusionAtEnd = true;
			}

			List<RoomXml> rooms = new List<RoomXml> { GetRoomOpenedXmlForNewRoom(romFilePath, context) };
			openInfo.Rooms = rooms;
			return openInfo;
		}

		/// <summary>
		/// Actions are added in this order: customer name, custom fields, then a parameterless
		/// request to set design images.
		/// </summary>
		public RoomXml GetRoomOpenedXmlForNewRoom(string romFilePath, IDataContext context)
		{
			List<ActionXml> actions = new List<ActionXml>();
			
			var parameters = new List<ParameterXml>();
			// The customer name is read from the order editor of the grandparent view model.
			string customerName = ParentViewModel.ParentViewModel.OrderEditorViewModel.CustomerVM.Name;
			var parameter = new ParameterXml("Name", customerName);
			parameters.Add(parameter);
			var action = new ActionXml(FusionAction.SetCustomerName, parameters);
			actions.Add(action);

			//Add fusion custom field data action
			var fusionCustomFields = context.GetQuery<FusionCustomField>().ToList();
			actions.Add(GetFusionCustomFieldAction(fusionCustomFields, context));

			var setImagesAction = new ActionXml(FusionAction.SetDesignImages, 
				new List<ParameterXml>());
			actions.Add(setImagesAction);

			return new RoomXml(romFilePath, actions);
		}

		/// <summary>
		/// Custom field data action for Fusion containing all data required for passing 
		/// custom field data to Fusion.
		/// </summary>
		private ActionXml GetFusionCustomFieldAction(List<FusionCustomField> fusionCustomFields, IDataContext context)
		{
			// Collects the project, customer, order and design with their custom fields, keyed by
			// full type name. Each FusionCustomField picks its source through ValueSource. A
			// ValueSource outside these four keys makes the dictionary indexer throw
			// KeyNotFoundException.
			var project = GetParentOfType<OrderMainViewModel>()
				.GetParentOfType<MainViewModel>().Entity;
			var order = GetParentOfType<OrderMainViewModel>().Entity;
			var customer = context.GetQuery<Customer>().First(x => x.Id == order.CustomerId);
			var design = Entity;

			var allTypes = new Dictionary<string, (EntityBase, CustomFieldContainer)>
			{
				{
					typeof(Project).FullName,
					(project, project.GetCustomFields(context))
				},
				{
					typeof(Customer).FullName,
					(customer, customer.GetCustomFields(context))
				},
				{
					typeof(Order).FullName,
					(order, order.GetCustomFields(context))
				},
				{
					typeof(Design).FullName,
					(design, design.GetCustomFields(context))
				}
			};

			var parameters = new List<ParameterXml>();
			foreach (FusionCustomField fusionCustomField in fusionCustomFields)
			{
				(EntityBase, CustomFieldContainer) values = allTypes[fusionCustomField.ValueSource];
				string parameterValue;
				EntityBase entity = values.Item1;
				CustomFieldContainer customFields = values.Item2;

				// A custom field with the requested name wins over an entity property of the same
				// name; otherwise the property is read by reflection.
				if (customFields.TypeDictionary.ContainsKey(fusionCustomField.ValueProperty))
				{
					parameterValue = customFields.GetValueAsString(fusionCustomField.ValueProperty, true);
				}
				else
				{
					object value = ReflectionHelper.GetCachedValue(entity, fusionCustomField.ValueProperty);

					// Conversion order: a string is used as is; null becomes an empty string; a
					// non-enumerable value uses ToString; string sequences and other sequences are
					// joined with ", ". For example, a list of ints 1 and 2 gives "1, 2". The
					// string check comes first because a string is itself enumerable.
					if (value is string stringValue)
					{
						parameterValue = stringValue;
					}
					else
					{
						//Multiple custom fields can be chosen in project, design etc. level.

						var enumerable = value as System.Collections.IEnumerable;
						if (enumerable == null)
						{
							parameterValue = (value == null ? "" : value.ToString());
						}
						else
						{
							var strings = enumerable as IEnumerable<string>;
							if (strings != null)
							{
								parameterValue = string.Join(", ", strings);
							}
							else
							{
								var stringList = new List<string>();
								foreach (object o in enumerable)
								{
									stringList.Add(o.ToString());
								}

								parameterValue = string.Join(", ", stringList);
							}
						}
					}
				}

				// The Fusion-side parameter name comes from GeneralTextTitle, not from the
				// property name.
				parameters.Add(new ParameterXml(fusionCustomField.GeneralTextTitle, parameterValue));
			}

			return new ActionXml(FusionAction.SetCustomFields, parameters);
		}

		/// <summary>
		/// For an existing room only custom field data is sent, and NewRoom is left unset.
		/// </summary>
		public RoomUpdateInfoXml GetCurrentRoomInfo(string romFilePath, IDataContext context,
			bool saveAndClose = false)
		{
			var fusionCustomFields = context.GetQuery<FusionCustomField>().ToList();

			var info = new RoomUpdateInfoXml();
			List<ActionXml> actions = new List<ActionXml>()
				{ GetFusionCustomFieldAction(fusionCustomFields, context) };
			
			if (saveAndClose)
			{
				info.OpenRoomForEdit = false;
				info.ExitFusionAtEnd = true;
			}
			
			RoomXml room = new RoomXml(romFilePath, actions);
			var rooms = new List<RoomXml>() { room };
			info.Rooms = rooms;
			return info;
		}

		/// <summary>
		/// The saved script closes Fusion without reopening the room and carries one UpdateData
		/// action identifying the design.
		/// </summary>
		public RoomUpdateInfoXml GetRoomSavedInfoXml(string filePath)
		{
			RoomUpdateInfoXml info = new RoomUpdateInfoXml();

			info.ExitFusionAtEnd = true;
			info.OpenRoomForEdit = false;

			info.Rooms = new List<RoomXml>();

			info.Rooms.Add(GetRoomSavedXml(filePath));

			return info;
		}

		/// <summary>
		/// Generates xml file content for room that is saved. 
		/// </summary>
		public RoomXml GetRoomSavedXml(string filePath)
		{
			var actions = new List<ActionXml>();

			var parameters = new List<ParameterXml>();

			var designIdParameter = new ParameterXml("DesignId", this.Id.ToString());
			parameters.Add(designIdParameter);

			var action = new ActionXml(FusionAction.UpdateData, parameters);
			actions.Add(action);
			
			return new RoomXml(filePath, actions);
		}

		/// <summary>
		/// TransferInstallationImages is "True" when a GetInstallationImages service is registered
		/// and "False" otherwise, because it is formatted with bool.ToString.
		/// </summary>
		public RoomUpdateInfoXml GetRoomClosedInfoXml(string filePath)
		{
			var roomUpdateInfoXml = new RoomUpdateInfoXml();
			roomUpdateInfoXml.Rooms = new List<RoomXml>();

			bool transferInstallationImages = Services.TryGet<GlobalServiceTypes.GetInstallationImages>() != null;

			var actions = new List<ActionXml>();
			
			var designIdParameter = new ParameterXml("DesignId", this.Id.ToString());
			var transferImagesParameter = new ParameterXml("TransferInstallationImages", transferInstallationImages.ToString());
			var parameters = new List<ParameterXml> { designIdParameter, transferImagesParameter };

			var action = new ActionXml(FusionAction.RoomClosed, parameters);
			actions.Add(action);

			var room = new RoomXml(filePath, actions);
			roomUpdateInfoXml.Rooms.Add(room);

			return roomUpdateInfoXml;
		}

		/// <summary>
		/// Requires Entity to be loaded. With no stored data it only chooses a unique temp path and
		/// sets isNewFile, without writing a file. Otherwise it writes the stored bytes to a temp
		/// file named after the design; on IOException it retries with a GUID inside the name. The
		/// chosen path is kept in RomFileTempPath.
		/// </summary>
		public string SaveRomFile(IDataContext context, out bool isNewFile)
		{
			var filePath = string.Empty;

			isNewFile = false;
			var fileData = context.GetQuery<FileData>().FirstOrDefault(o=>o.Id == Entity.RomFileId);

			if (fileData == null || fileData.Data == null)
			{
				isNewFile = true;
				string fileName = this.Name + App.DesignFileExtension;
				fileName = fileName.GetSafeFilename();
				filePath = Path.Combine(IOHelper.GetTempPath(), fileName);
				filePath = IOHelper.MakeUnique(filePath);
			}
			else
			{
				try
				{
					string fileName = this.Name + App.DesignFileExtension;
					filePath = fileData.SaveAsTemporaryFile(fileName);
				}
				catch (IOException)
				{
					string fileName = this.Name + Guid.NewGuid().ToString() + App.DesignFileExtension;
					filePath = fileData.SaveAsTemporaryFile(fileName);
				}
				
			}

			RomFileTempPath = filePath;

			return filePath;
		}

		/// <summary>
		/// Assumes that initial design has been exported using SaveRomFile and then exported in Fusion
		/// by the external fusion import script. 
		/// </summary>
		internal void UpdateRomFile(IDataContext context, string filePath)
		{
			// First throws when no FileData row matches the design's RomFileId. The stored hash is
			// compared before and after reading the file, so UpdatedDate is stamped only when the
			// content actually changed.
			var romFile = context.GetQuery<FileData>()
				.First(x => Entity.RomFileId == x.Id);
			var hashBefore = romFile.Hash;
			romFile.UpdateData(filePath);
			var hashAfter = romFile.Hash;

			if (hashBefore != hashAfter)
			{
				UpdatedDate = DateTime.Now;
			}
			context.SaveChanges();

			// The temp rom file and its side XML are no longer needed once the data is saved.
			File.Delete(filePath);
			File.Delete(Path.ChangeExtension(filePath, "xml"));

			int designId = Id;

			// Removes every backup line for this design, matching the line written when Fusion
			// started, and then saves the backup file.
			var parser = App.GetBackupFileParser();
			var backupFileLines = parser.Lines;
			// Stepping back after RemoveAt keeps the element that shifted into position i from
			// being skipped.
			for (int i = 0; i < backupFileLines.Count; i++)
			{
				if (backupFileLines[i].IsEqual(_dataContextFactory, designId))
				{
					backupFileLines.RemoveAt(i);
					i--;
				}
			}

			parser.Save();
		}
		#region Fusion

		/// <summary>
		/// Data for another design, or a null message, is logged and dropped. Otherwise the units
		/// are stored under the room file path, overwriting earlier units for that path.
		/// OpenInFusion must have created LatestDataFromFusion first.
		/// </summary>
		public async Task FusionUnitCallback(FusionUnitsCom units)
		{
			if (units == null || units.DesignId != Id)
			{
				_log.Error(string.Format("Incorrect units received with DesignId {0} for design with Id {1}",
					units?.DesignId ?? 0, Id));
				return;
			}

			string romFilePath = units.RoomFile;

			if (!LatestDataFromFusion.ContainsKey(romFilePath))
			{
				LatestDataFromFusion.Add(romFilePath, new FusionData(units, null, null));
			}
			else
			{
				LatestDataFromFusion[romFilePath].Units = units;
			}

			// The method has no other awaits; this lets it match the async callback signature the
			// pipe expects.
			await Task.CompletedTask;
		}

		/// <summary>
		/// Received when the design plan has been modified in Fusion.
		/// </summary>
		public async Task FusionImageCallback(FusionImageCom image)
		{
			// Rejected the same way as units. Images without a NamedView become the plan image,
			// and named views are added to the installation images. When no entry exists yet for
			// the path, a new one is created and the image file is deleted afterwards.
			if (image == null || image.DesignId != Id)
			{
				_log.Error(string.Format("Incorrect image received with DesignId {0} for design with Id {1}",
					image?.DesignId ?? 0, Id));
				return;
			}

			string romFilePath = image.RoomFile;

			if (!LatestDataFromFusion.ContainsKey(romFilePath))
			{
				//Named views are type of of installation images, others are plan and elevation images
				if (image.NamedView == null)
				{
					LatestDataFromFusion.Add(romFilePath, new FusionData(null, image, null));
				}
				else
				{
					LatestDataFromFusion.Add(romFilePath, new FusionData(null, null, image));
				}
				File.Delete(image.FileFullPath);

			}
			else
			{
				var data = LatestDataFromFusion[romFilePath];
				if (image.NamedView == null)
				{
					data.PlanImage = image;
				}
				else
				{
					data.InstallationImages.Add(image);
				}
			}

			await Task.CompletedTask;
		}

		#endregion

		/// <summary>
		/// Opens a grid of all project apartments with the design's current ones preselected. On OK
		/// it updates ApartmentDesign rows so each chosen apartment has exactly as many rows as its
		/// entered count, and unchosen apartments lose theirs. A minor refresh follows whatever the
		/// dialog result.
		/// </summary>
		public async Task SelectApartments()
		{
			var rows = new List<ObjectSelectorGridRow>();
			using (var context = _dataContextFactory.GetContext())
			{
				var projectApartments = GetProjectApartments(context, ProjectId);
				var designApartments = Apartment.FormGroup(Apartments);

				foreach (Apartment apartment in designApartments)
				{
					//Need the same exact instance as in the results list for count change to update to UI
					var sameApartment = projectApartments.FirstOrDefault(x=>x.Id == apartment.Id);
					if (sameApartment != null)
						sameApartment.Count = apartment.Count;
				}

				foreach (Apartment project_apartment in projectApartments)
				{
					// Preselection uses the grouped list from FormGroup, so each apartment appears
					// once however many rows link it.
					bool selected = designApartments.Contains(project_apartment);
					rows.Add(new ObjectSelectorGridRow(project_apartment, selected));
				}

				var columns = new ObjectSelectorGridColumnList<Apartment>();

				columns.Add(x => x.House.Name, GetTranslation.House);
				columns.Add(x => x.Stair, GetTranslation.Stair);
				columns.Add(x => x.Floor, GetTranslation.Floor);
				// Rows are sorted by NumberInt but show the Identifier text.
				columns.Add(x => x.NumberInt, GetTranslation.NumberOrIdentifier, valueSelector: x => x.Identifier);
				// Count is the only editable column and the last one, which is why the result
				// reads the last custom column value. int.Parse throws if that value is not a
				// number.
				columns.Add(x => x.Count, GetTranslation.Amount, isReadOnly: false);

				var objectSelectorModel = new ObjectSelectorGridViewModel(
					GetTranslation.ChooseApartments, columns, rows);

				var dialogResult = _dialogService.ShowModalDialog(objectSelectorModel,
					maximumWidth: 800);

				if (dialogResult == true)
				{
					var newApartments = new List<Apartment>();
					foreach (ObjectSelectorGridRow row in objectSelectorModel.SelectedItems)
					{
						var apartment = (Apartment)row.RowObject;
						apartment.Count = int.Parse(row.CustomColumnValues[row.CustomColumnValues.Count-1].ToString());
						newApartments.Add(apartment);
					}

					// Clearing in place leaves _apartments empty. The later Apartments assignment
					// then sees a count change and raises its notifications, unless the new list
					// is also empty.
					Apartments.Clear();
					var design = context.GetQuery<Design>()
						.Include(x => x.ApartmentsForDesign).ThenInclude(y => y.Apartment)
						.Where(d => d.Id == Id).FirstOrDefault();
					if (design != null)
					{
						foreach (Apartment apartment in newApartments)
						{
							var selectedApartmentDesigns = design.ApartmentsForDesign
								.Where(x => x.ApartmentId == apartment.Id).ToList();
							// Example: with 1 existing row and a count of 3, two rows are added;
							// with 3 existing rows and a count of 1, the first two rows are
							// deleted.
							if (selectedApartmentDesigns.Count < apartment.Count)
							{
								//Add new ApartmentDesigns
								for (int i = 0; i < apartment.Count - selectedApartmentDesigns.Count; i++)
								{
									design.ApartmentsForDesign.Add(new ApartmentDesign(apartment, design));
								}
							}
							else if (selectedApartmentDesigns.Count > apartment.Count)
							{
								//Remove ApartmentDesigns
								for (int i = 0; i < selectedApartmentDesigns.Count - apartment.Count; i++)
								{
									context.Delete(selectedApartmentDesigns[i]);
								}
							}
						}

						//Remove unselected apartments
						foreach (ApartmentDesign existing in design.ApartmentsForDesign.ToList())
						{
							if (newApartments.FirstOrDefault(x => x.Id == existing.ApartmentId) == null)
							{
								context.Delete(existing);
							}
						}


						context.SaveChanges();
						Apartments.Clear();
						Apartments = design.ApartmentsForDesign.Select(x=>x.Apartment).ToList(); //Refereshing doesn't work
					}
					
				}
			}

			await Refresh(minorRefresh: true, useLock: true);
		}

		/// <summary>
		/// Get apartments through a specific project.
		/// </summary>
		private List<Apartment> GetProjectApartments(IDataContext context, int projectId)
		{
			// Fetches every apartment of every house in the project, with its house and that
			// house's apartments, then sorts in memory by house, stair, floor and number.
			var apartments = context.GetQuery<Project>()
				.Include(o => o.Houses)
				.Where(p => p.Id == projectId)
				.SelectMany(p => p.Houses.SelectMany(h => h.Apartments))
				.Include(p => p.House)
				.Include(p => p.House.Apartments)
				.ToList();

			return apartments
				.OrderBy(h => h.HouseId)
				.ThenBy(h => h.Stair)
				.ThenBy(h => h.Floor)
				.ThenBy(h => h.NumberInt).ToList();
		}

		/// <summary>
		/// Matching ignores case under the current culture, so "Roof" and "roof" count as the same
		/// tag. A new tag is saved at once in its own context and added to both AllTags and
		/// SelectedTags. The search box is cleared in both cases.
		/// </summary>
		internal void AddTag(string tag)
		{
			//if tag is not there, then add it to the database
			using (var context = _dataContextFactory.GetContext())
			{
				var existingTag = AllTags.FirstOrDefault(o => String.Equals(o.Text, tag, StringComparison.CurrentCultureIgnoreCase));

				if (existingTag == null)
				{
					var item = new Tag() { Text = tag };
					context.Add(item);
					context.SaveChanges();
					TagSearchText = "";
					AllTags.Add(item);
					SelectedTags.Add(item);
				}
				else
				{
					TagSearchText = "";
					SelectedTags.Add(existingTag);
				}
			}
			UpdatedDate = DateTime.Now;
		}

		/// <summary>
		/// Only adds and removes are reported as a SelectedTags change; resets, moves and
		/// replacements raise nothing.
		/// </summary>
		private void SelectedTags_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				OnPropertyChanged("SelectedTags");
			}
		}

		/// <summary>
		/// IsBusy is set only around the synchronous creation of the provider. The delegate passed
		/// in rebuilds PriceEditor around the current provider whenever PriceRowProvider calls it.
		/// Assigning PriceProvider disposes the previous provider first.
		/// </summary>
		public void RefreshPricing()
		{
			IsBusy = true;
			
			PriceProvider = new PriceRowProvider(this, _dataContextFactory, this.ProjectId, true,
				() => PriceEditor = new PriceEditorViewModel(PriceEditor.Provider),
				PricingModeFlags.IncludeProjectPriceChange);
			IsBusy = false;
		}
		#endregion
	}
}
