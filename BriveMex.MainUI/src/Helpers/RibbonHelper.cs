using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using RibbonView = Telerik.Windows.Controls.RibbonView;

namespace BriveMex.MainUI.Helpers
{
    public static class RibbonHelper
    {
        /// <summary>
        /// Normal comes before Small, so the ribbon gets the large-image layout first and the small
        /// layout second.
        /// </summary>
        public static IEnumerable<GroupVariant> Variants
        {
            get
            {
                // V1 State: With Large Image Height - where height is customized.
                yield return new GroupVariant(RibbonGroupVariant.Normal, 11);

                // V2 State: Without Large Image
                yield return new GroupVariant(RibbonGroupVariant.Small, 1);
            }
        }

       
        /// <summary>
        /// The button stays large at any ribbon width because both collapse thresholds are Never.
        /// The uri must be non-null, because the BitmapImage constructor rejects a null Uri.
        /// </summary>
        public static RadRibbonButton CreateButton(string text, Uri uri, DelegateCommand command,
            object param = null)
        {
            // FindResource throws if the key is missing. The "as" cast leaves the style null if
            // the resource is not a Style.
            Style radRibbonButtonStyle = Application.Current.FindResource("xRadRibbonButtonStyle2") as Style;

            return new RadRibbonButton
            {
                Text = text,
                CommandParameter = param,
                Command = command,
                LargeImage = new BitmapImage(uri),
                CollapseToMedium = CollapseThreshold.Never,
                CollapseToSmall = CollapseThreshold.Never,

                Size = RibbonView.ButtonSize.Large,

                Style = radRibbonButtonStyle,


                // While the Telerik button style has margin and padding set
                // it gets destroyed by the inheriting styles thus the need to 
                // manually set them again to rectify the issue
                Padding = new Thickness(2, 1, 2, 1)
            };
        }
    }
}
