/*
 * Settings page that lists one editor per NumberSeries member and opens the selected editor in a
 * modal dialog. Each refresh rebuilds the whole list, and the single Edit action is enabled only
 * while an item is selected.
 */
using BriveMex.MainUI.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using static BriveMex.MainUI.Helpers.SettingData;

namespace BriveMex.MainUI.ViewModels
{
	public class NumberSeriesSettingManagerViewModel : ObjectManagerViewModel<NumberSeriesEditorViewModel, SettingsManagerViewModel>, ISettingsView, IViewModelBaseExtension, ICloneable<IViewModelBaseExtension>
	{
		public DelegateCommand EditSeriesCommand { get; private set; }

		/// <summary>
		/// Null, so this page offers no delete action; the list of series is fixed by the enum.
		/// </summary>
		public override DelegateCommand DeleteItemsCommand { get { return null; } }

		/// <summary>
		/// The group for this settings "category"
		/// </summary>
		public string Group { get; } = GetTranslation.General;

		public Uri Image { get; } = Icons.NumbersSmall;


		public NumberSeriesSettingManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
		{
			_text = GetTranslation.NumberSeries;
			EditSeriesCommand = new DelegateCommand(EditSeries_Executed, EditSeries_CanExecute);
			UserAction editSeries = new UserAction(GetTranslation.Edit, Icons.Edit, EditSeriesCommand);
			UserActionTab = new UserActionTab(GetTranslation.NumberSeries, new UserActionGroup(GetTranslation.NumberSeries, editSeries));

			SetCommands(EditSeriesCommand);
		}

		/// <summary>
		/// Every editor refreshes concurrently and is added when its own refresh completes, so list
		/// order follows completion rather than enum order; Items is replaced only after all of
		/// them have finished.
		/// </summary>
		protected override async Task OnRefresh(bool minorRefresh)
        {
			ObservableCollectionEx<NumberSeriesEditorViewModel> sequences = new ObservableCollectionEx<NumberSeriesEditorViewModel>();

			using (_dataContextFactory.GetContext())
			{
				await Task.WhenAll(((NumberSeries[])Enum.GetValues(typeof(NumberSeries))).Select(async sequence => {
					NumberSeriesEditorViewModel sequenceVM = new NumberSeriesEditorViewModel(this, CommonServices, sequence);
					await sequenceVM.Refresh(false, false);
					sequences.Add(sequenceVM);
				}));
			}

			Items = sequences;
		}

		private void EditSeries_Executed(object parameter)
		{
			using (_dataContextFactory.GetContext())
			{
				_dialogService.ShowModalDialog(SelectedItem);
			}
		}

		/// <summary>
		/// Also decides whether the Edit ribbon action is enabled, as the same command backs it.
		/// </summary>
		public bool EditSeries_CanExecute(object parameter)
		{
			return SelectedItem != null;
		}

		/// <summary>
		/// Each member becomes one editor row in the list.
		/// </summary>
		public enum NumberSeries
		{
			ProjectNrSequence = 0,
			OrderNrSequence = 1,
		}
	}
}
