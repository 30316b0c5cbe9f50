using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.UITelerik.Classes;
using BriveMex.DataModel.Entities;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// One apartment cell of a ProjectApartmentsRowViewModel: the apartment's designs and how they
    /// stand against the row's delivery batch.
    /// </summary>
    public class ProjectApartmentViewModel : ViewModelBaseExtension
    {
        /// <summary>
        /// Where an apartment's designs are, seen from the current batch.
        /// </summary>
        public enum DesignCollectionStatus
        {
            /// <summary>No design is in any batch (or the apartment has none).</summary>
            Unassigned,
            /// <summary>Some designs are in the current batch, others in none.</summary>
            PartiallyAssigned,
            /// <summary>Some designs are in other batches, none in the current one, others in none.</summary>
            PartiallyInAnotherBatch,
            /// <summary>Every design is in the current batch.</summary>
            FullyInCurrentBatch,
            /// <summary>Every design is in a batch, some in the current one and some in others.</summary>
            FullyInCurrentAndOtherBatches,
            /// <summary>Every design is in another batch.</summary>
            FullyInOtherBatches,
        }

        private readonly ProjectApartmentsRowViewModel _row;

        public Apartment Apartment { get; }

        public int Id => Apartment.Id;

        public string Name => Apartment.ToString();

        /// <summary>
        /// The apartment's designs as loaded with it.
        /// </summary>
        public List<ApartmentDesign> Designs { get; }

        public DesignCollectionStatus Status
        {
            get
            {
                int batchId = _row.BatchId;
                int inCurrent = Designs.Count(x => x.DeliveryBatchId.HasValue && x.DeliveryBatchId == batchId);
                int inOther = Designs.Count(x => x.DeliveryBatchId.HasValue && x.DeliveryBatchId != batchId);
                int inNone = Designs.Count - inCurrent - inOther;

                if (inCurrent == 0 && inOther == 0)
                    return DesignCollectionStatus.Unassigned;
                if (inNone > 0)
                    return inCurrent > 0 ? DesignCollectionStatus.PartiallyAssigned : DesignCollectionStatus.PartiallyInAnotherBatch;
                if (inOther == 0)
                    return DesignCollectionStatus.FullyInCurrentBatch;
                return inCurrent > 0 ? DesignCollectionStatus.FullyInCurrentAndOtherBatches : DesignCollectionStatus.FullyInOtherBatches;
            }
        }

        public ProjectApartmentViewModel(ProjectApartmentsRowViewModel parent, Apartment apartment) : base(parent, null, null)
        {
            _row = parent;
            Apartment = apartment;
            Designs = apartment.ApartmentsForDesign?.ToList() ?? new List<ApartmentDesign>();
        }

        /// <summary>
        /// The designs were moved between batches by the caller: the status is read again.
        /// </summary>
        protected override Task OnRefresh(bool minorRefresh)
        {
            OnPropertyChanged(nameof(Status));
            return Task.CompletedTask;
        }
    }
}
