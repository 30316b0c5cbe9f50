/*
 * Editor for a delivery batch that lists its apartment designs sorted by DeliveryOrder and
 * renumbers them after a drag-and-drop reorder. DropCommand arms a small state machine. The next
 * CollectionChanged event records the moved item from OldItems. The event after that renumbers the
 * moved item and every item below it.
 */
using System.Linq;
using Common.UI.Collections;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels.Delivery;
using System.Collections.Specialized;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class ShowBatchContentViewModel : EntityEditorViewModelBase<DeliveryBatch, DeliveryBatchManagerViewModel>
    {
        /// <summary>
        /// 0 means idle, 1 means a drop has started, and 2 means the moved item has been recorded
        /// and the next collection change triggers renumbering.
        /// </summary>
        private int _dropCommandState;
        private ApartmentDesignViewModel _dropCommandItem;

        #region commands

        #region AddCommand

        private DelegateCommand _addCommand;
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public System.Windows.Input.ICommand AddCommand => _addCommand ?? (_addCommand = new DelegateCommand(AddCommand_Executed));

        private void AddCommand_Executed(object commandParameter)
        {
          
        }
        #endregion
        #region DropCommand

        private DelegateCommand _dropCommand;

        public System.Windows.Input.ICommand DropCommand => _dropCommand ?? (_dropCommand = new DelegateCommand(DropCommand_Executed));

        private void DropCommand_Executed(object commandParameter)
        {
            _dropCommandState = 1;
        }
        #endregion

        #endregion

        private ObservableCollectionEx<ApartmentDesignViewModel> _items;

        public ObservableCollectionEx<ApartmentDesignViewModel> Items
        {
            get { return _items; }
            set
            {
                // Assigning the same collection again raises no notification.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }

        public ShowBatchContentViewModel(DeliveryBatchManagerViewModel parent, CommonUiServices commonServices,
            DeliveryBatch deliveryBatch) :
            base(parent, commonServices, deliveryBatch)
        {
            var designs = deliveryBatch.ApartmentDesigns;
            Items = new ObservableCollectionEx<ApartmentDesignViewModel>(designs
                .OrderBy(x => x.DeliveryOrder).Select(x => new
                    ApartmentDesignViewModel(this, commonServices, x)));
            // The handler is attached to the collection built here.
            Items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_dropCommandState == 1)
            {
                // The first change after a drop is expected to carry the moved item in OldItems.
                _dropCommandItem = (ApartmentDesignViewModel)e.OldItems[0];
                _dropCommandState ++;
            }
            else if(_dropCommandState == 2)
            {
                _dropCommandState = 0;
                for (int i=0; i<Items.Count; i++)
                {
                    var d = Items[i];
                    if (d == _dropCommandItem)
                    {
                        // The moved item takes its predecessor's order plus one, or 1 at the top.
                        // For example, with orders 1, 2, 3 and the third item dropped first, it
                        // gets 1 and the others become 2 and 3. Items above the moved one keep
                        // their numbers.
                        d.DeliveryOrder = i == 0 
                            ? 1 
                            : Items[i - 1].DeliveryOrder + 1;
                        for (int j = i + 1; j < Items.Count; j++)
                        {
                            // Each following item gets the moved item's order plus its distance
                            // from it. With the moved item at i=1 holding order 2, the item at j=3
                            // gets 4.
                            Items[j].DeliveryOrder = Items[i].DeliveryOrder + j - i;
                        }
                    }
                }
            }
        }
    }
}
