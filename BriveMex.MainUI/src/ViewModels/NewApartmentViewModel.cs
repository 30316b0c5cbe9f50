/*
 * Backs a dialog that creates apartments in bulk for one house of a project. Each row holds floor,
 * stair and apartment text in a small syntax: comma-separated items with spaces ignored, where
 * each item is a single value, a range 'a-b' or a start with a count 'a+n'. Create_CanExecute
 * parses every row to show per-row and total counts and to enable creation. Create_Executed parses
 * again, spreads the apartments over the stair-and-floor pairs, adds one Apartment entity per
 * identifier and saves once. OnRefresh fills the house list and preselects the house passed to the
 * constructor.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
	public class NewApartmentViewModel : CustomViewModelBaseExtension<IViewModelBaseExtension>
	{
		private List<House> _houses;
		private House _selectedHouse;
		private string _totalInfo;
		private readonly int _projectId;
		/// <summary>
		/// -1 means no house is preselected; OnRefresh looks the house up only when the value
		/// differs.
		/// </summary>
		private readonly int _houseId = -1;
		private ObservableCollectionEx<NewApartmentRowValueViewModel> _newApartmentRowValues;
		private ObservableCollectionEx<NewApartmentRowValueViewModel> _selectedApartmentRowValues;

		public List<House> Houses
		{
			get { return _houses; }
			set { _houses = value; OnPropertyChanged(nameof(Houses)); }
		}

		public House SelectedHouse
		{
			get { return _selectedHouse; }
			set { _selectedHouse = value; OnPropertyChanged(nameof(SelectedHouse)); }
		}

		public ObservableCollectionEx<NewApartmentRowValueViewModel> NewApartmentRowValues
		{
			get { return _newApartmentRowValues; }
			set
			{
				_newApartmentRowValues = value;
                // Any add or remove raises a change of the whole NewApartmentRowValues property,
                // not only the collection event.
                _newApartmentRowValues.CollectionChanged += (x, y) =>
				{
					OnPropertyChanged(nameof(NewApartmentRowValues));
				};

				OnPropertyChanged(nameof(NewApartmentRowValues));
			}
		}

		public ObservableCollectionEx<NewApartmentRowValueViewModel> SelectedApartmentRowValues
		{
			get { return _selectedApartmentRowValues; }
			set { _selectedApartmentRowValues = value; OnPropertyChanged(nameof(SelectedApartmentRowValues)); _selectedApartmentRowValues.CollectionChanged += SelectedApartmentRowValues_CollectionChanged; }
		}

		private void SelectedApartmentRowValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every action except Move notifies, so reordering the selection alone raises nothing.
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Replace)
			{
				OnPropertyChanged(nameof(SelectedApartmentRowValues));
			}
		}

		public string TotalInfo
		{
			get { return _totalInfo; }
			// IsAutoInvalidateEnabled is off only while this notification is raised; this setter
			// is called from inside Create_CanExecute.
			set { _totalInfo = value; IsAutoInvalidateEnabled = false; OnPropertyChanged(nameof(TotalInfo)); IsAutoInvalidateEnabled = true; }
		}


		public NewApartmentViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, int projectId, int houseId = -1) :
			base(parent, commonServices)
		{
			// The selection collection exists before the commands are built, and the row
			// collection starts with one empty row.
			SelectedApartmentRowValues = new ObservableCollectionEx<NewApartmentRowValueViewModel>();
			_projectId = projectId;
			CreateCommand = new DelegateCommand(Create_Executed, Create_CanExecute);
			CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);
			AddCommand = new DelegateCommand(AddCommand_Executed);
			DeleteCommand = new DelegateCommand(DeleteCommand_Executed, ApartmentRowSelected);
			Commands.AddRange(new[] { CreateCommand, CancelCommand, AddCommand, DeleteCommand });
			NewApartmentRowValues = new ObservableCollectionEx<NewApartmentRowValueViewModel>();
			NewApartmentRowValueViewModel newApartmentRowViewModel = new NewApartmentRowValueViewModel(this, CommonServices);
			NewApartmentRowValues.Add(newApartmentRowViewModel);
			_houseId = houseId;
			IsAutoInvalidateEnabled = true;
		}

		protected override Task OnRefresh(bool minorRefresh)
		{
			using (IDataContext context = _dataContextFactory.GetContext(false, false))
			{
				// Houses are loaded in a context disposed at the end of this method;
				// Create_Executed later reads only SelectedHouse.Id.
				Houses = context.GetQuery<House>().Where(o => o.ProjectId == _projectId).ToList();
				if (_houseId != -1)
				{
					// Leaves SelectedHouse null when no loaded house has that Id.
					SelectedHouse = Houses.Where(o => o.Id == _houseId).FirstOrDefault();
				}
			}


			return Task.CompletedTask;
		}

		#region Create Command

		public DelegateCommand CreateCommand { get; private set; }
		private void Create_Executed(object parameter)
		{
			using (IDataContext dataContext = _dataContextFactory.GetContext(false, false))
			{
				// With no rows or no house, the dialog closes with DialogResult true and nothing
				// is saved.
				if (!_newApartmentRowValues.Any() || SelectedHouse == null)
				{
					DialogResult = true;
					Close();
					return;
				}

				foreach (NewApartmentRowValueViewModel newApartmentRowValueViewModel in _newApartmentRowValues)
				{
					// Floors accept negative numbers, stairs are letter items, and apartments may
					// be numbers or text.
					List<int> floors = ParseInput<int>(newApartmentRowValueViewModel.Floor, true);
					List<string> stairs = ParseAlphabetics(newApartmentRowValueViewModel.Stairs);
					List<string> apartments = ParseInput<string>(newApartmentRowValueViewModel.Apartments)?.Select(x => x.ToString()).ToList();

					// An empty apartment list is not an error here; the loops below then add
					// nothing for the row.
					if (floors == null || stairs == null || apartments == null || floors.Count == 0 || stairs.Count == 0)
					{
						_dialogService.ShowErrorDialog(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ApartmentParsingError", "Text", "Kerrosten, rappujen tai asuntojen syötössä ongelmia. Tarkasta syötteet!"));
						return;
					}
					List<int> floorsList = new List<int>();

					List<string> stairsList = new List<string>();

					// Each stair-floor pair gets apartments / floors / stairs apartments. The
					// first pairs, in stair-then-floor order, take one extra each until the
					// remainder is used up. Example: 10 apartments, floors 1,2 and stairs A,B give
					// 2 per pair with remainder 2, so both floors of stair A hold 3 and both
					// floors of stair B hold 2.
					int addToLastStair = apartments.Count() / floors.Count() / stairs.Count();
					int remainingFloors = (apartments.Count() - (floors.Count() * stairs.Count() * addToLastStair));

					// floorsList and stairsList stay parallel and end with one entry per
					// apartment, because the remainder is always smaller than floors × stairs.
					foreach (string stairsInput in stairs)
					{
						foreach (int floorsInput in floors)
						{
							for (int i = 0; i < addToLastStair; i++)
							{
								floorsList.Add(floorsInput);
								stairsList.Add(stairsInput);
							}
							if (remainingFloors > 0)
							{
								floorsList.Add(floorsInput);
								stairsList.Add(stairsInput);
								remainingFloors--;
							}
						}
					}

					int count = 0;
					// Apartments are matched to slots by position, so their order in the parsed
					// list decides their stair and floor; ParseInput puts text identifiers before
					// numeric ones.
					foreach (string apartmentId in apartments)
					{
						bool parseSucess = int.TryParse(apartmentId, out int parseId);


						// Any failure returns before SaveChanges, so nothing from this command is
						// saved.
						if (SelectedHouse == null || (parseSucess && parseId < 0) || newApartmentRowValueViewModel.Stairs == null || floorsList == null || !floorsList.Any() || floorsList.Count() <= count
							|| stairsList == null || !stairsList.Any() || stairsList.Count() <= count || newApartmentRowValueViewModel.DeliveryDate == null)
						{
							var error = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ErrorInAddingApartment", "Text", "Virhe asuntojen syötössä. Tarkasta syötteet!");
							_dialogService.ShowErrorDialog(error);
							return;
						}

						Apartment apartment = CreateEntity(dataContext, SelectedHouse.Id, apartmentId, stairsList[count], floorsList[count], newApartmentRowValueViewModel.DeliveryDate);
						dataContext.Add(apartment);

						count++;
					}
				}

				// One SaveChanges covers every row and is reached only when all rows and
				// apartments passed the checks above.
				dataContext.SaveChanges();
				DialogResult = true;
				Close();
			}
		}

		/// <summary>
		/// Returns the distinct values of a comma-separated list, or null when any item is invalid.
		/// Each item's '+n' count is split off first; the rest is read as a number or range and
		/// expanded by GetReturnValues. For a string result, non-numeric items are kept whole, so
		/// 'A1-A3' stays one entry, and they come before the numbers. Example: '1-3, 5+2' gives
		/// 1,2,3,5,6.
		/// </summary>
		public static List<TResult> ParseInput<TResult>(string input, bool allowNegatives = false)
		{
			if (input == null)
			{
				return null;
			}

			bool isInt32 = typeof(TResult) == typeof(int);
			List<int> result = new List<int>();
			List<string> textResult = new List<string>();
			string[] items = input.Replace(" ", "").Split(',');

			foreach (var item in items)
			{
				string itemCopy = item;
				var pp = ParsePlusPart(ref itemCopy);
				if (pp == null)
				{
					return null;
				}
				int plusValue = (int)pp;

				var params1 = ParseMainPart<int>(itemCopy, plusValue, allowNegatives);
				if (params1 != null)
				{
					result.AddRange(GetReturnValues(params1, plusValue));
				}
				else
				{
					// An integer result has no text fallback, so one non-numeric item makes the
					// whole input null.
					if (isInt32) { return null; }

					var params2 = ParseMainPart<string>(itemCopy, plusValue, allowNegatives);
					if (params2 == null)
					{
						return null;
					}

					textResult.Add(itemCopy);
				}
			}
			// Only numeric values are deduplicated; text items keep duplicates.
			result = result.Distinct().ToList();

			if (isInt32) { return (result as IEnumerable<TResult>).ToList(); }
			textResult.AddRange(result.Select(x => x.ToString()));

			return (textResult as IEnumerable<TResult>).ToList();
		}

		/// <summary>
		/// Parses stair items. An item can be a single value, a range such as 'A-C' or 'a1-c1'
		/// where exactly one position varies, or one letter with a count such as 'A+3' for A, B, C.
		/// Returns the distinct results, or null for empty input or any invalid item.
		/// </summary>
		private List<string> ParseAlphabetics(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return null;
			}

			List<string> returnList = new List<string>();
			string[] items = input.Replace(" ", "").Split(',');

			if (!items.Any())
			{
				return null;
			}

			foreach (var item in items)
			{
				string itemCopy = item;
				var pp = ParsePlusPart(ref itemCopy);
				if (pp == null)
				{
					return null;
				}

				int plusValue = (int)pp;
				// A count may follow only a single character.
				if (plusValue >= 0 && itemCopy.Length > 1) { return null; }

				var result = ParseMainPart<string>(itemCopy, plusValue, false, true);

				if (result == null)
				{
					return null;
				}

				List<string> _return = GetReturnValues(result, plusValue);
				if (_return == null)
				{
					return null;
				}
				returnList.AddRange(_return);
			}
			return returnList.Distinct().ToList();
		}

		/// <summary>
		/// A count n gives n consecutive values from the first, so '+0' gives none; otherwise it
		/// gives the single value or the inclusive range. Example: [4] with count 3 gives 4,5,6;
		/// [2,5] with no count gives 2,3,4,5.
		/// </summary>
		private static List<int> GetReturnValues(List<int> result, int count)
		{
			List<int> returnList = new List<int>();
			int first = result[0];

			if (count >= 0)
			{
				for (int i = first; i < first + count; i++)
				{
					returnList.Add(i);
				}
			}
			else
				if (result.Count == 1)
			{
				returnList.Add(first);
			}
			else
			{
				int last = result[1];
				for (int i = first; i <= last; i++)
				{
					returnList.Add(i);
				}
			}
			return returnList;
		}
		/// <summary>
		/// With a count, the item must be one letter, compared upper-case, at or above 'A' (65),
		/// and the start plus the count may not exceed 90 ('Z'); the result is upper-case letters.
		/// A two-part range needs equal lengths and at most one differing position, compared
		/// case-insensitively. That position runs from the first letter to the last within A–Z,
		/// keeping the case of the first item's character. Returns null when any rule fails.
		/// </summary>
		private static List<string> GetReturnValues(List<string> result, int count)
		{
			List<string> returnList = new List<string>();
			string first = result[0];

			if (count >= 0)
			{
				if (first.Length != 1)
				{
					return null;
				}
				char firstChar = first.ToUpper()[0];

				if ((firstChar < 65) || (firstChar + count > 90))
					return null;

				for (int i = firstChar; i < firstChar + count; i++)
					if (!returnList.Contains(new string((char)i, 1)))
					{
						returnList.Add(new string((char)i, 1));
					}
			}
			else
				if (result.Count == 1)
			{
				returnList.Add(first);
			}
			else
			{
				string last = result[1];
				if (first.Length != last.Length)
				{
					return null;
				}

				int? characterPosition = null;
				for (int i = 0; i < first.Length; i++)
				{
					if (char.ToUpper(first[i]) != char.ToUpper(last[i]))
					{
						if (characterPosition == null)
							characterPosition = i;
						else
						{
							return null;
						}
					}
				}

				// Ends that differ only in case, e.g. 'a-A', give just the first.
				if (characterPosition == null)
				{
					returnList.Add(first);
				}
				else
				{
					int position = (int)characterPosition;
					char _first = char.ToUpper(first[position]);
					char _last = char.ToUpper(last[position]);
					bool isUpper = char.IsUpper(first[position]);

					if (_first > _last || _first < 65 || _last > 90)
						return null;

					for (int i = _first; i <= _last; i++)
					{
						StringBuilder builder = new StringBuilder();
						for (int j = 0; j < first.Length; j++)
						{
							if (position != j)
							{
								builder.Append(first[j]);
							}
							else
							{
								char c = (char)i;

								if (isUpper)
								{
									c = char.ToUpper(c);
								}
								else
								{
									c = char.ToLower(c);
								}

								builder.Append(c);
							}
						}
						returnList.Add(builder.ToString());
					}
				}
			}
			return returnList;
		}

		/// <summary>
		/// Splits 'text+n' into text and n. Returns -1 when there is no '+', and null when there
		/// are several '+' signs or n is not an integer.
		/// </summary>
		private static int? ParsePlusPart(ref string cPart)
		{
			bool contains = cPart.Contains('+');
			int count = -1;
			if (contains)
			{
				string[] parts = cPart.Split('+');
				if (parts.Count() == 2)
				{
					if (!int.TryParse(parts[1], out count))
					{
						return null;
					}
					cPart = parts[0];
				}
				else
				{
					return null;
				}
			}
			return count;
		}

		/// <summary>
		/// Splits one item on a single '-' into one or two parts. '-' is a separator only when no
		/// '+n' count was given, and a leading '-' is a sign only for integers with allowNegatives,
		/// so '-3--1' gives -3 and -1. Integer parts must be digits and must end with one, while
		/// string parts accept any character. For int, a first part greater than the second is
		/// rejected.
		/// </summary>
		private static List<TResult> ParseMainPart<TResult>(string text, int count, bool allowNegatives, bool allowTextWithCount = false)
		{
			bool isInt32 = typeof(TResult) == typeof(int);
			bool isString = typeof(TResult) == typeof(string);

			// Text followed by a count is refused unless allowTextWithCount is set, which only
			// ParseAlphabetics does.
			if (!allowTextWithCount && count >= 0 && isString) { return null; }

			allowNegatives = allowNegatives && isInt32;
			List<TResult> returnList = new List<TResult>();
			bool needSep = count < 0;
			StringBuilder builder = new StringBuilder();
			foreach (char c in text)
			{
				if (c == '-')
				{
					if (builder.Length == 0)
					{
						if (allowNegatives)
							builder.Append(c);
						else
						{
							return null;
						}
					}
					else
						if (needSep)
					{
						if (isInt32 && !char.IsNumber(builder[builder.Length - 1]))
						{
							return null;
						}
						needSep = false;
						returnList.Add(CodeHelper.ChangeType<TResult>(builder.ToString()));
						builder = new StringBuilder();
					}
					else
					{
						return null;
					}
				}
				else
					if ((isInt32 && char.IsNumber(c)) || isString)
				{
					builder.Append(c);
				}
				else
				{
					return null;
				}
			}

			if (builder.Length > 0)
			{
				if (isInt32 && !char.IsNumber(builder[builder.Length - 1]))
				{
					return null;
				}
				returnList.Add(CodeHelper.ChangeType<TResult>(builder.ToString()));
			}
			if (returnList.Count == 0)
			{
				return null;
			}
			if (returnList.Count > 1 && typeof(TResult).In(typeof(int), typeof(char)))
			{
				IComparable firstComparer = (IComparable)returnList[0];
				IComparable secondComparer = (IComparable)returnList[1];
				if (firstComparer.CompareTo(secondComparer) > 0)
				{
					return null;
				}
			}

			return returnList;
		}

		/// <summary>
		/// Besides returning whether Create may run, this rewrites each row's Info and IsRowOk and
		/// sets TotalInfo. A row with an error gets a message and is skipped. The result is true
		/// only when no row failed, a house is selected and a row exists.
		/// </summary>
		public bool Create_CanExecute(object parameter)
		{
			bool returnValue = false;
			bool customLimitValues = false;

			List<string> allApartments = new List<string>();
			int totalApartments = 0;

			foreach (NewApartmentRowValueViewModel newApartmentRowValueViewModel in _newApartmentRowValues)
			{
				newApartmentRowValueViewModel.IsRowOk = false;

				// LargestRun measures ranges without expanding them. A run over 1000, e.g.
				// '1-5000', becomes int.MaxValue and is reported as too many before any expansion.
				int? countFloors = LargestRun(newApartmentRowValueViewModel.Floor, true) > 1000 ? int.MaxValue : CountNumerics<int>(newApartmentRowValueViewModel.Floor, true);
				if (countFloors == null)
				{
					newApartmentRowValueViewModel.Info = (TranslationObject)GetTranslation.GetDefault("Kerrosteksti virheellinen", "ApartmentErrorFloors");
					returnValue = true;
					continue;
				}

				if (countFloors > 1000)
				{
					newApartmentRowValueViewModel.Info = (TranslationObject)GetTranslation.GetDefault("Liikaa kerroksia", "ApartmentErrorTooManyFloors");
					returnValue = true;
					continue;
				}

				int? countApartments = LargestRun(newApartmentRowValueViewModel.Apartments, false) > 1000 ? int.MaxValue : CountNumerics<string>(newApartmentRowValueViewModel.Apartments);
				if (countApartments == null)
				{
					newApartmentRowValueViewModel.Info = (TranslationObject)GetTranslation.GetDefault("Asuntoteksti virheellinen", "ApartmentErrorApartments");
					returnValue = true;
					continue;
				}

				if (countApartments > 1000)
				{
					newApartmentRowValueViewModel.Info = (TranslationObject)GetTranslation.GetDefault("Liikaa asuntoja", "ApartmentErrorTooManyApartments");
					returnValue = true;
					continue;
				}

				List<string> stairs = ParseAlphabetics(newApartmentRowValueViewModel.Stairs);
				List<string> apartments = ParseInput<string>(newApartmentRowValueViewModel.Apartments);

				if (stairs == null)
				{
					newApartmentRowValueViewModel.Info = (TranslationObject)GetTranslation.GetDefault("Rapputeksti virheellinen",  "ApartmentErrorStairs");
					returnValue = true;
					continue;
				}
				if (apartments == null)
				{
					newApartmentRowValueViewModel.Info = (TranslationObject)GetTranslation.GetDefault("Asuntoteksti virheellinen", "ApartmentErrorApartments");
					returnValue = true;
					continue;
				}

				if (countApartments < 100000)
				{
					allApartments.AddRange(apartments);
					countApartments = apartments.Count();
				}
				else { customLimitValues = true; }

				totalApartments += (int)countApartments;

				int apartmentsPerFloorCount = 0;

				// The guard avoids division by zero. The message uses the same per-pair split as
				// Create_Executed, e.g. 10 apartments on 2 floors and 2 stairs show '2 … + 2'.
				if (countFloors != 0 && stairs.Count() != 0)
				{
					apartmentsPerFloorCount = ((int)countApartments / (int)countFloors) / stairs.Count();
				}

				int remaining = (int)countApartments - ((int)countFloors * stairs.Count() * apartmentsPerFloorCount);

				newApartmentRowValueViewModel.IsRowOk = true;
				string appartmentsPerFloorString = (string)GetTranslation.GetDefault("asuntoa per rapun kerros", "ApartmentsPerFloor");
				if (remaining == 0)
				{
					newApartmentRowValueViewModel.Info = $"{apartmentsPerFloorCount} {appartmentsPerFloorString}";
				}
				else
				{
					newApartmentRowValueViewModel.Info = $"{apartmentsPerFloorCount} {appartmentsPerFloorString} + {remaining}";
				}	
			}
			if (customLimitValues)
			{
				TotalInfo = totalApartments.ToString() + (TranslationObject)GetTranslation.GetDefault(" asuntoa yhteensä", "TotalAppartments");
			}
			else
			{
				// Counts apartment identifiers that are distinct across all rows.
				int distinctApartmentsCount = allApartments.Distinct().Count();
				TotalInfo = distinctApartmentsCount.ToString() + (TranslationObject)GetTranslation.GetDefault(" asuntoa yhteensä", "TotalAppartments");
			}

			
			return !returnValue && SelectedHouse != null && NewApartmentRowValues.Any();
		}

		private int? CountNumerics<TResult>(string input, bool allowNegatives = false)
		{
			List<TResult> result = ParseInput<TResult>(input, allowNegatives);
			if (result == null)
			{
				return null;
			}
			return result.Count();
		}

		/// <summary>
		/// Returns the longest count or range among the items as a long, without building the
		/// values; invalid items are skipped and left for the later parse to report. Example: '1-3,
		/// 10+50' gives 50.
		/// </summary>
		private static long LargestRun(string input, bool allowNegatives)
		{
			long largest = 0;
			if (input == null)
			{
				return largest;
			}
			foreach (var item in input.Replace(" ", "").Split(','))
			{
				string itemCopy = item;
				int? plusValue = ParsePlusPart(ref itemCopy);
				List<int> ends = plusValue == null ? null : ParseMainPart<int>(itemCopy, plusValue.Value, allowNegatives);
				if (ends == null)
				{
					continue;
				}
				long run = plusValue.Value >= 0 ? (long)plusValue.Value : (ends.Count == 1 ? 1 : (long)ends[1] - ends[0] + 1);
				largest = Math.Max(largest, run);
			}
			return largest;
		}

		/// <summary>
		/// Builds a new Apartment linked by HouseId; Create_Executed adds it to the context.
		/// </summary>
		private Apartment CreateEntity(IDataContext context, int houseId, string identifier, string stairs, int floor, DateTime deliveryDate)
		{
			Apartment entity = new Apartment()
			{
				Stair = stairs,
				Identifier = identifier,
				Floor = floor,
				InitialDeliveryDate = deliveryDate,
				HouseId = houseId

			};

			return entity;
		}

		#endregion
		#region Cancel Command

		public DelegateCommand CancelCommand { get; private set; }
		private void Cancel_Executed(object parameter)
		{
			DialogResult = false;
			Close();
		}

		public bool Cancel_CanExecute(object parameter)
		{
			return true;
		}
		#endregion

		#region Add Command

		public DelegateCommand AddCommand { get; private set; }
		private void AddCommand_Executed(object parameter)
		{
			NewApartmentRowValueViewModel newApartmentRowViewModel = new NewApartmentRowValueViewModel(this, CommonServices);
			NewApartmentRowValues.Add(newApartmentRowViewModel);
		}

		#endregion

		#region Delete Command

		public DelegateCommand DeleteCommand { get; private set; }
		private void DeleteCommand_Executed(object parameter)
		{
			if (SelectedApartmentRowValues != null)
			{
				// Removes rows from a snapshot of the selection, so changes to
				// SelectedApartmentRowValues during removal do not affect the loop.
				foreach (var item in SelectedApartmentRowValues.ToList())
				{
					NewApartmentRowValues.Remove(item);
				}
			}
		}

		/// <summary>
		/// Enables Delete only while at least one row is selected.
		/// </summary>
		protected bool ApartmentRowSelected(object parameter) => SelectedApartmentRowValues != null && SelectedApartmentRowValues.Any();
	}

	#endregion
}
