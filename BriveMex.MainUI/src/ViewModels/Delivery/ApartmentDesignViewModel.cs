/*
 * Presents one apartment design of a delivery batch, copying display texts from the entity's
 * design, order and apartment into bindable properties. Each setter raises a change notification
 * only when the value actually changes. DeliveryOrder reads and writes the entity directly, so it
 * is the only property here that changes the entity.
 */
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels.Delivery
{
    public class ApartmentDesignViewModel : EntityEditorViewModelBase<ApartmentDesign, ShowBatchContentViewModel>
    {
        /// <summary>
        /// Display copies filled once in the constructor; setting them later does not touch the
        /// entity.
        /// </summary>
        private string _orderText;
        private string _stair;
        private int _floor;
        private string _houseText;
        private string _designText;
        private string _identifier;

        public string OrderText
        {
            get
            {
                return _orderText;
            }
            set
            {
                if (_orderText != value)
                {
                    _orderText = value;
                    OnPropertyChanged("OrderText");
                }
            }
        }
        public string DesignText
        {
            get
            {
                return _designText;
            }
            set
            {
                if (_designText != value)
                {
                    _designText = value;
                    OnPropertyChanged("DesignText");
                }
            }
        }

        public string HouseText
        {
            get
            {
                return _houseText;
            }
            set
            {
                if (_houseText != value)
                {
                    _houseText = value;
                    OnPropertyChanged("HouseText");
                }
            }
        }

        public int Floor
        {
            get
            {
                return _floor;
            }
            set
            {
                if (_floor != value)
                {
                    _floor = value;
                    OnPropertyChanged("Floor");
                }
            }
        }
        public string Stair
        {
            get
            {
                return _stair;
            }
            set
            {
                if (_stair != value)
                {
                    _stair = value;
                    OnPropertyChanged("Stair");
                }
            }
        }
        public string Identifier
        {
            get
            {
                return _identifier;
            }
            set
            {
                if (_identifier != value)
                {
                    _identifier = value;
                    OnPropertyChanged("Identifier");
                }
            }
        }
		/// <summary>
		/// Passes straight through to Entity, so an edit here changes the ApartmentDesign itself;
		/// an unchanged value returns early without a notification.
		/// </summary>
		public int DeliveryOrder
        {
            get 
            {
                return Entity.DeliveryOrder;
            }
            set 
            {
                if (Entity.DeliveryOrder == value)
                    return;
                Entity.DeliveryOrder = value;
                OnPropertyChanged("DeliveryOrder");
            }
        }

        /// <summary>
        /// Needs entity.Design.Order and entity.Apartment.House to be loaded; a null anywhere along
        /// these paths throws NullReferenceException.
        /// </summary>
        public ApartmentDesignViewModel(ShowBatchContentViewModel parent,CommonUiServices commonServices, ApartmentDesign entity) : base(parent, commonServices, entity)
        {
            this.OrderText = entity.Design.Order.Name;
            this.DesignText = entity.Design.Name;
            this.HouseText = entity.Apartment.House.Name;
            this.Floor = entity.Apartment.Floor;
            this.Stair = entity.Apartment.Stair;
            this.Identifier = entity.Apartment.Identifier;
        }

		/// <summary>
		/// Stair and Identifier are joined without a space, e.g. DesignText "D1", HouseText "H2",
		/// Stair "A" and Identifier "12" give "D1 H2 A12".
		/// </summary>
		public override string ToString()
		{
			return DesignText + " " + HouseText + " " + Stair + Identifier;
		}
	}
}
