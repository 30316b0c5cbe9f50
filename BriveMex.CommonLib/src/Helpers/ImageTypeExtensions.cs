/*
 * Maps an ImageType to a lowercase file extension with no leading dot, with Jpeg giving "jpg", and
 * throws ArgumentException for any other value.
 */
using BriveMex.DataModel.Models;
using System;

namespace BriveMex.CommonLib.Helpers
{
    public static class ImageTypeExtensions
    {
        public static string ToFileType(this ImageType imageType)
        {
            switch(imageType)
            {
                case ImageType.Bmp:
                    return "bmp";
                case ImageType.Jpeg:
                    return "jpg";
                case ImageType.Png:
                    return "png";
                default:
                    throw new ArgumentException("Invalid image type!");
            }
        }
    }
}
