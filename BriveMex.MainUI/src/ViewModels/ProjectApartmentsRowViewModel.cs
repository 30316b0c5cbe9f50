/*
 * One grid row listing the apartments on one floor of one stair in one house. House, stair and
 * floor are wrapped as merged cells with column indexes 0, 1 and 2, so their values compare by
 * text. Apartments are sorted by Identifier, and the name and id lists are built in that same
 * order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.UITelerik.Classes;
using BriveMex.DataModel.Entities;

namespace BriveMex.MainUI.ViewModels
{
    public class ProjectApartmentsRowViewModel : ViewModelBaseExtension
    {
        public int HouseId { get; }

        public MergedCellDataBind<ProjectApartmentsRowViewModel> HouseName { get; }
        public MergedCellDataBind<ProjectApartmentsRowViewModel> Stair { get; }
        public MergedCellDataBind<ProjectApartmentsRowViewModel> Floor { get; }

        public ObservableCollection<string> ApartmentNames { get; }
        public ObservableCollection<int> ApartmentIds { get; }

        public ObservableCollection<ProjectApartmentViewModel> Apartments { get; }

        public int RowIndex { get; }

        public int BatchId { get; }

        public ProjectApartmentsRowViewModel(int houseId, string houseName, string stair, int floor,
            List<Apartment> apartments, int batchId, int rowIndex)
        {
            HouseId = houseId;

            HouseName = new MergedCellDataBind<ProjectApartmentsRowViewModel>(houseName, this, 0);
            Stair = new MergedCellDataBind<ProjectApartmentsRowViewModel>(stair, this, 1);
            // The floor number is stored as text. Sorting still treats it as a number because
            // MergedCellDataBind compares integer text numerically.
            Floor = new MergedCellDataBind<ProjectApartmentsRowViewModel>($"{floor}", this, 2);

            BatchId = batchId;
            Apartments = new ObservableCollection<ProjectApartmentViewModel>();
            foreach (var a in apartments.OrderBy(x => x.Identifier))
                Apartments.Add(new ProjectApartmentViewModel(this, a));

            // These lists are snapshots taken at construction. Later changes to Apartments do not
            // update them.
            ApartmentNames =
                new ObservableCollection<string>(Apartments.Select(apartment => apartment.Name));
            ApartmentIds =
                new ObservableCollection<int>(Apartments.Select(apartment => apartment.Id));

            RowIndex = rowIndex;
        }
    }
}
