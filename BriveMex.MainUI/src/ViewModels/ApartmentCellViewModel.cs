/*
 * Drives one apartment cell of a schedule row, wrapping an ApartmentDesign and its optional
 * delivery batch. Choosing a batch writes both the navigation and the foreign key onto the entity,
 * which is auto-saved. It then refreshes the batch list three view models up on a background task,
 * and after that refreshes pricing. The batch's stored colour string sets the cell background and,
 * through it, a black or white foreground. EntityFromViewModel builds a detached copy of the
 * entity for saving.
 */
using Common.DataModel.Interfaces;
using Common.UI.Extensions;
using Microsoft.Win32;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace BriveMex.MainUI.ViewModels
{
    public class ApartmentCellViewModel : EntityEditorViewModelBase<ApartmentDesign, ScheduleRowViewModel>
    {
        #region Properties.

        public string Apartment
        {
            get => Entity?.Apartment?.ToString();
        }

        public Uri DeliveredIcon
        {
            // The icon shows only when a batch id is set and that batch is marked delivered;
            // otherwise the getter returns null and no icon is shown.
            get => Entity?.DeliveryBatchId != null && 
                Entity.DeliveryBatch.IsDelivered ? Icons.Ok : null;
        }

        public DeliveryBatch SelectedDeliveryBatch
        {
            get => Entity?.DeliveryBatch;
            set
            {
                // A batch with Id 0 clears the assignment: both the navigation and the key become
                // null, so the cell loses its colour and icon.
                Entity.DeliveryBatch = value.Id == 0 ? null : value;
                Entity.DeliveryBatchId = value.Id == 0 ? null : value.Id;
                OnPropertyChanged("SelectedDeliveryBatch");

                // The task is not awaited, so the setter returns at once. Pricing is refreshed
                // only after the batch list refresh completes.
                Task.Run(async () =>
                {
                    await ParentViewModel.ParentViewModel.ParentViewModel.DeliveryBatchesViewModel.Refresh(busyIndicator: false, callback: null);
                    PriceRowProvider.RefreshPricing();
                });
            }
        }

        /// <summary>
        /// Hides the base Visibility with a get-only value that only the placeholder constructor
        /// sets, to Collapsed.
        /// </summary>
        public new Visibility Visibility { get;}

        public Color BackgroundColor
        {
            get
            {
                if (Entity?.DeliveryBatchId != null)
                    return (Color)ColorConverter.ConvertFromString(Entity.DeliveryBatch.Color);

                return Colors.Transparent;
            }
        }

        public Brush Background
        {
            get
            {
                if (Entity?.DeliveryBatchId != null)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString(Entity.DeliveryBatch.Color));

                return null;
            }
        }

        public Brush Foreground
        {
            get
            {
                // With no batch the background is Transparent, and the choice between black and
                // white is made on that colour.
                if (BackgroundColor.RequiresBlackForeground())
                    return new SolidColorBrush(Colors.Black);

                return new SolidColorBrush(Colors.White);
            }
        }

        #endregion

        #region Constructors.

        public ApartmentCellViewModel(ScheduleRowViewModel parent, CommonUiServices commonServices, ApartmentDesign apartment) : base(parent, commonServices, apartment)
        {
            // Chaining makes a batch change also raise DeliveredIcon, Background and Foreground,
            // so the cell repaints.
            AddPropertyChain("SelectedDeliveryBatch", new string[] { "DeliveredIcon", "Background", "Foreground" });
            this.AutoSaveProperties.Add("SelectedDeliveryBatch");

            this.IsAutoSaveEnabled = true;
        }

        /// <summary>
        /// Placeholder cell: it passes 0 instead of an apartment, is collapsed, and has no
        /// auto-save or property chain.
        /// </summary>
        public ApartmentCellViewModel(ScheduleRowViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, 0)
        {
            Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Methods.

        /// <summary>
        /// Builds a new ApartmentDesign from the database fields and marks it Modified in the given
        /// context. When a batch id is set, it also attaches a field copy of the batch; only the
        /// apartment's state is set here.
        /// </summary>
        protected override ApartmentDesign EntityFromViewModel(IDataContext context)
        {
            var entity = new ApartmentDesign();

            entity.CopyDatabaseFieldsFrom(Entity);

            if (Entity.DeliveryBatchId.HasValue)
            {
                entity.DeliveryBatch = new DeliveryBatch();
                entity.DeliveryBatch.CopyDatabaseFieldsFrom(Entity.DeliveryBatch);
            }

            context.SetState(entity, Microsoft.EntityFrameworkCore.EntityState.Modified);
            return entity;
        }

        #endregion
    }
}
