using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using BriveMex.MainUI.ViewModels;
using Status = BriveMex.MainUI.ViewModels.ProjectApartmentViewModel.DesignCollectionStatus;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// The background of an apartment cell from its DesignCollectionStatus: green where its designs
    /// are in the current batch (pale when only some are), grey where they are in other batches
    /// (pale when only some are), none where no design is in a batch.
    /// </summary>
    public class CollectionFillConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Status status))
                return Brushes.Transparent;

            switch (status)
            {
                case Status.FullyInCurrentBatch:
                    return Brushes.LimeGreen;
                case Status.FullyInCurrentAndOtherBatches:
                    return Brushes.MediumSeaGreen;
                case Status.PartiallyAssigned:
                    return Brushes.LightGreen;
                case Status.FullyInOtherBatches:
                    return Brushes.DarkGray;
                case Status.PartiallyInAnotherBatch:
                    return Brushes.LightGray;
                default:
                    return Brushes.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
