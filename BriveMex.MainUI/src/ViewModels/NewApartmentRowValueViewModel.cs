/*
 * View model for one input row of a new-apartment form, holding floor, stairs, apartments and a
 * delivery date. Changing any of the three text inputs also raises a change notification for Info,
 * so bindings read Info again. The setters for Info and IsRowOk raise nothing, because those
 * values are assigned from outside. The constructor starts the row blank, dated today and marked
 * not OK, then turns on automatic invalidation for the four input properties and for the parent.
 */
using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils;
using BriveMex.MainUI.Helpers;
using System;

namespace BriveMex.MainUI.ViewModels
{
    public class NewApartmentRowValueViewModel : CustomViewModelBaseExtension
    {
        private string _floor;
        private string _stairs;
        private string _apartments;
        private DateTime _deliveryDate;
        private string _info ;
        private bool _isRowOk ;

        public string Floor
        {
            get => _floor;
            set
            {
                _floor = value;
                OnPropertyChanged(nameof(Floor));
                OnPropertyChanged(nameof(Info));
            }
        }
        public string Stairs
        {
            get => _stairs;
            set
            {
                _stairs = value;
                OnPropertyChanged(nameof(Stairs));
                OnPropertyChanged(nameof(Info));

            }
        }
        public string Apartments
        {
            get => _apartments;
            set
            {
                _apartments = value;
                OnPropertyChanged(nameof(Apartments));
                OnPropertyChanged(nameof(Info));
            }
        }

        public DateTime DeliveryDate
        {
            get => _deliveryDate;
            set
            {
                _deliveryDate = value;
                OnPropertyChanged(nameof(DeliveryDate));
            }
        }



        /// <summary>
        /// The getter only returns the stored text. The text is refreshed in bindings only through
        /// the notifications raised by the Floor, Stairs and Apartments setters.
        /// </summary>
        public string Info
        {
            get => _info;
            set
            {
                _info = value;
            }
        }

        public bool IsRowOk
        {
            get => _isRowOk;
            set
            {
                _isRowOk = value;
            }
        }

        public NewApartmentRowValueViewModel(NewApartmentViewModel parent, CommonUiServices commonServices)
            : base(parent, commonServices)
        {
            Floor = "";
            Stairs = "";
            Apartments = "";
            // Date drops the time of day, so the default delivery date is today at midnight.
            DeliveryDate = DateTime.Now.Date;
            Info = "";
            IsRowOk = false;
            IsAutoInvalidateEnabled = true;
            InvalidateParent = true;
            // Only these four inputs trigger automatic invalidation. Info and IsRowOk are not in
            // the list.
            AutoInvalidateProperties.AddRange(new[] { nameof(Floor), nameof(Stairs), nameof(Apartments), nameof(DeliveryDate) });
        }
    }
}
