/*
 * Names three image formats, Bmp, Jpeg and Png, with fixed values 0, 1 and 2.
 */
namespace BriveMex.DataModel.Models
{
    public enum ImageType
    {
        Bmp = 0,
        Jpeg = 1,
        Png = 2,
    }
}
