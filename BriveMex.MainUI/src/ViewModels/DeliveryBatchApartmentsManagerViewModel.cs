/*
 * Dialog view model for choosing apartments of one delivery batch. It keeps the batch passed to
 * the constructor and a replaceable list of apartment rows. Its OK and Cancel commands set
 * DialogResult to true or false and then close the dialog.
 */
using Common.UI.Collections;
using Common.UITelerik.Classes;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    internal class DeliveryBatchApartmentsManagerViewModel : CustomViewModelBaseExtension, IUserActions
    {
        private ObservableCollectionEx<ProjectApartmentsRowViewModel> _items;

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DeliveryBatch DeliveryBatch { get; }

        /// <summary>
        /// Replacing the whole list raises a change notification for Items. Changes inside the
        /// collection are left to the collection's own events.
        /// </summary>
        public ObservableCollectionEx<ProjectApartmentsRowViewModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public UserActionTab UserActionTab { get; set; }

        public DeliveryBatchApartmentsManagerViewModel(DeliveryBatchManagerViewModel parent, CommonUiServices cs,
            DeliveryBatch batch) : base(parent, cs)
        {
            OkCommand = new DelegateCommand(Ok_Executed);
            CancelCommand = new DelegateCommand(Cancel_Executed);
            DeliveryBatch = batch;
            UserActionTab = new UserActionTab(GetTranslation.Designs);
        }

        private void Ok_Executed(object parameter)
        {
            // DialogResult is set before Close so that whoever opened the dialog can read the
            // outcome once it closes.
            DialogResult = true;
            Close();
        }

        private void Cancel_Executed(object parameter)
        {
            DialogResult = false;
            Close();
        }
    }
}
