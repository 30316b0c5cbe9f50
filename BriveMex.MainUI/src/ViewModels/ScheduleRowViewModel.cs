/*
 * Builds one schedule row for a Design, showing its order and design names plus its apartments
 * grouped by house as cell view models.
 */
using System.Collections.Generic;
using System.Linq;
using Common.UITelerik.Interfaces;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class ScheduleRowViewModel : EntityEditorViewModelBase<Design, ScheduleViewModel>
    {

        private Dictionary<int, List<ApartmentCellViewModel>>_houseGroups;
        
        public string Order => Entity.Order.Name;

        public string Design => Entity.Name;

        public Dictionary<int, List<ApartmentCellViewModel>> HouseGroups => _houseGroups;

        public ScheduleRowViewModel(ScheduleViewModel parent, CommonUiServices commonServices, Design design) : base(parent, commonServices, design)
        {
            // Grouped by the apartment's House and keyed by that house's Id, with each list sorted
            // by the apartment's NumberInt. For example, apartments 3 and 1 in house 7 give key 7
            // with cells for 1 then 3.
            _houseGroups = Entity.ApartmentsForDesign.GroupBy(x => x.Apartment.House)
                .ToDictionary(
                    x => x.Key.Id,
                    allApartmentDesignsForHouse =>
                        (from apartmentDesign in allApartmentDesignsForHouse.OrderBy(x => x.Apartment.NumberInt)
                            select new ApartmentCellViewModel(this, commonServices, apartmentDesign)).ToList());
        }
    }
}
