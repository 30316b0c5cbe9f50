/*
 * Edits one SQL Server sequence in a dialog, and the name of the NumberSeries member is used as
 * the sequence name. OnRefresh reads the increment, bounds and current value from sys.sequences
 * into the four backing fields. The indexer checks those values against each other, and
 * SaveCommand is enabled only while the base class reports no error. Save sends one ALTER SEQUENCE
 * batch built from the properties and then closes with a true result. Cancel reloads the stored
 * values before closing with false.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Telerik.Windows.Controls;
using Common.UITelerik.Interfaces;
using Common.UITelerik.Classes;
using Common.UI;
using BriveMex.DataModel;
using BriveMex.MainUI.Helpers;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Models;
using Tomers.WPF.Localization;
using Common.DataModel.Interfaces;

namespace BriveMex.MainUI.ViewModels
{
    public class NumberSeriesEditorViewModel : CustomViewModelBaseExtension
    {
        private int _minimum;
        private int _maximum;
        private int _increment;
        private int _currentValue;
        /// <summary>
        /// Its ToString() gives the sequence name used by both the lookup in OnRefresh and the
        /// ALTER statement in Save_Executed.
        /// </summary>
        private NumberSeriesSettingManagerViewModel.NumberSeries _numberSeries;
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public NumberSeriesEditorViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, NumberSeriesSettingManagerViewModel.NumberSeries numberSeries)
            : base(parent, commonServices)
        {
            // Starting values that stay in place if OnRefresh finds no sequence row with this
            // name.
            _minimum = 1;
            _maximum = 10;
            _currentValue = 1;
            _increment = 1;
            _numberSeries = numberSeries;
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);
            SaveCommand = new DelegateCommand(Save_Executed, Save_CanExecute);
            Commands.AddRange(new DelegateCommand[] { SaveCommand, CancelCommand });
            IsAutoInvalidateEnabled = true;
        }
    
        public string Name
        {
            get
            {
                switch (_numberSeries)
                {
                    case NumberSeriesSettingManagerViewModel.NumberSeries.ProjectNrSequence:
                        return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ProjectNumberSeries", "Text", "Projektien numerosarja");
                    case NumberSeriesSettingManagerViewModel.NumberSeries.OrderNrSequence:
                        return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.OrderNumberSeries", "Text", "Tilauksien numerosarja");
                    // Only the two listed series have a title; any other member yields null.
                    default:
                        return null;
                }
            }
        }
        public int Minimum
        {
            get { return _minimum; }
            set
            {
                // Each bound setter also notifies the properties whose checks compare against this
                // one, so the indexer re-evaluates them: raising Minimum to 5 while CurrentValue
                // is 3 has to flag CurrentValue again.
                _minimum = value;
                OnPropertyChanged("Minimum");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("CurrentValue");
                OnPropertyChanged("Increment");
            }
        }
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
                OnPropertyChanged("CurrentValue");
                OnPropertyChanged("Increment");
            }
        }
        public int Increment
        {
            get { return _increment; }
            set
            {
                _increment = value;
                OnPropertyChanged("Increment");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
            }
        }
        public int CurrentValue
        {
            get { return _currentValue; }
            set
            {
                _currentValue = value;
                OnPropertyChanged("CurrentValue");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
            }
        }
        /// <summary>
        /// Refresh data into view
        /// </summary>
        /// <param name="minorRefresh">If true, a minor refresh is done for internal data that may have been changed</param>
        protected override System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            var query = new StringBuilder("select increment, minimum_value, maximum_value, current_value");
            query.Append(" from sys.sequences where name = {0}");
            using (DataContext context = (DataContext)_dataContextFactory.GetContext(false, false))
            {
                // FromSqlRaw sends the {0} placeholder as a parameter. When no row matches,
                // FirstOrDefault returns null and the current field values are kept.
                SequenceInfo info = context.SequenceInfo.FromSqlRaw(query.ToString(), _numberSeries.ToString()).FirstOrDefault();
                if (info != null)
                {
                    // Writes the fields directly instead of through the setters, so no
                    // notification fires while the four values are only partly updated; the single
                    // call below reports the refresh.
                    _currentValue = info.current_value;
                    _maximum = info.maximum_value;
                    _minimum = info.minimum_value;
                    _increment = info.increment;
                }
                OnPropertyChanged(new System.Collections.Generic.List<string>(), "OnRefresh", true);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }
        protected virtual async void Cancel_Executed(object parameter)
        {
            // Reloading first drops any unsaved edits, so this instance holds the stored values
            // again once the dialog closes.
            await Refresh(false, false);
            DialogResult = false;
            Close();
        }
        protected virtual bool Cancel_CanExecute(object parameter)
        {
            return true;
        }
        protected virtual async void Save_Executed(object parameter)
        {
            using IDataContext context = _dataContextFactory.GetContext();
            try
            {
                // For example, Increment 1, Minimum 1, Maximum 10 and CurrentValue 5 on
                // ProjectNrSequence yield "ALTER SEQUENCE ProjectNrSequence INCREMENT BY 1
                // MINVALUE 1 MAXVALUE 10 RESTART WITH 5;" followed by a SELECT over sys.sequences,
                // all sent as one batch.
                var stmt = new StringBuilder($"ALTER SEQUENCE {_numberSeries}");
                stmt.Append($" INCREMENT BY {Increment}");
                stmt.Append($" MINVALUE {Minimum}");
                stmt.Append($" MAXVALUE {Maximum}");
                stmt.Append($" RESTART WITH {CurrentValue};");
                stmt.Append($"SELECT * FROM sys.sequences");
                await context.Database.ExecuteSqlRawAsync(stmt.ToString());
                // The dialog closes only after the batch succeeds; an exception leaves it open and
                // shows the error instead.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                _dialogService.ShowErrorDialog(ex);
            }
        }
        protected virtual bool Save_CanExecute(object parameter)
        {
            return string.IsNullOrEmpty(Error);            
        }
        //ERROR CHECKING
        public override string this[string columnName]
        {
            get
            {
                // The checks run in a fixed order and return the first failure. A null or empty
                // columnName runs all four, so CurrentValue problems are reported before
                // Increment, Minimum and Maximum.
                string result;
                if (columnName == "CurrentValue" || string.IsNullOrEmpty(columnName))
                {
                    result = ValidateInteger(CurrentValue, Minimum, Maximum);
                    if ((!string.IsNullOrEmpty(result)))
                    {
                        return result;
                    }
                }
                if (columnName == "Increment" || string.IsNullOrEmpty(columnName))
                {
                    // Increment is checked against the range 1 to Maximum - Minimum; with Minimum
                    // 1 and Maximum 10, that range is 1 to 9.
                    int maxIncrement = Maximum - Minimum;
                    result = ValidateInteger(Increment, 1, maxIncrement);
                    if ((!string.IsNullOrEmpty(result)))
                    {
                        return result;
                    }
                }
                if (columnName == "Minimum" || string.IsNullOrEmpty(columnName))
                {
                    // Minimum is checked against the range 0 to Maximum, and Maximum against
                    // Minimum to Int32.MaxValue, which keeps the bounds from going negative.
                    result = ValidateInteger(Minimum, 0, Maximum);
                    if ((!string.IsNullOrEmpty(result)))
                    {
                        return result;
                    }
                }
                if (columnName == "Maximum" || string.IsNullOrEmpty(columnName))
                {
                    result = ValidateInteger(Maximum, Minimum, Int32.MaxValue);
                    if ((!string.IsNullOrEmpty(result)))
                    {
                        return result;
                    }
                }
                return string.Empty;
            }
        }
    }
}
