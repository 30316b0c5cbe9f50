/*
 * Builds pack URIs for the PNG images under the application's Images folder and exposes them as
 * static fields for toolbar, ribbon and menu icons. Each field passes a base file name to
 * GetPngIcon, which adds ".png" and gets the full URI from GetIcon. Fields that use nameof take
 * their own name as the file name. OkSource wraps Ok in a ready-made image source.
 */
namespace BriveMex.MainUI.Helpers;

using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public static class Icons
{
    private static Uri GetPngIcon(string fileName)
    {
        return GetIcon(fileName + ".png");
    }

    private static Uri GetIcon(string fileName)
    {
        // The pack scheme resolves against resources built into the application, so the image must
        // be included as a resource under Images. The file name is inserted as given.
        return new Uri($"pack://application:,,,/Images/{fileName}", UriKind.RelativeOrAbsolute);
    }

    /// <summary>
    /// With nameof, renaming this field also changes the image it points to; the same holds for the
    /// other nameof fields below.
    /// </summary>
    public static readonly Uri BriveMexLogin = GetPngIcon(nameof(BriveMexLogin));
    public static readonly Uri Ok = GetPngIcon("complete");
    public static readonly Uri Warning = GetPngIcon("warning");
    public static readonly Uri AddNew = GetPngIcon("add");
    public static readonly Uri Delete = GetPngIcon("roge");
    public static readonly Uri History = GetPngIcon("history5");
    public static readonly Uri Edit = GetPngIcon("edit");
    public static readonly Uri ToProduction = GetPngIcon(nameof(ToProduction));
    public static readonly Uri Clone = GetPngIcon("clone");
    public static readonly Uri Search = GetPngIcon("search");
    public static readonly Uri NewPaper = GetPngIcon("new_paper");
    public static readonly Uri Catalog = GetPngIcon("catalog");
    public static readonly Uri FurnitureCatalog = GetPngIcon("catalog_chair");
    public static readonly Uri Euro = GetPngIcon("price");
    public static readonly Uri Load = GetPngIcon("load");
    public static readonly Uri SelectHouse = GetPngIcon("select_houses");
    public static readonly Uri Clear = GetPngIcon("clear");
    public static readonly Uri Variables = GetPngIcon("variables");
    public static readonly Uri Save = GetPngIcon("save");
    public static readonly Uri GetRom = GetPngIcon("get_rom");
    public static readonly Uri SetRom = GetPngIcon("set_rom");
    public static readonly Uri Report = GetPngIcon("Report");
    public static readonly Uri FuturaPlan = GetPngIcon("FuturaPlan");
    public static readonly Uri Dude = GetPngIcon("dude2");
    public static readonly Uri SearchFolder = GetPngIcon("browse");

    public static readonly Uri CatalogSmall = GetPngIcon("catalog_small");
    public static readonly Uri CommonSmall = GetPngIcon("common_small");
    public static readonly Uri ExtraSmall = GetPngIcon("extra_small");
    public static readonly Uri LatestSmall = GetPngIcon("latest_small");
    public static readonly Uri NumbersSmall = GetPngIcon("numbers_small");
    public static readonly Uri PriceDataSmall = GetPngIcon("price_data_small");
    public static readonly Uri PriceSmall = GetPngIcon("price_small");
    public static readonly Uri VariablesSmall = GetPngIcon("variables_small");
    public static readonly Uri ComputerSmall = GetPngIcon(nameof(ComputerSmall));
    public static readonly Uri ReportSmall = GetPngIcon(nameof(ReportSmall));
    public static readonly Uri DudeSmall = GetPngIcon("dude16");
    public static readonly Uri CompanySmall = GetPngIcon("brivemexoffice16");

    public static readonly Uri FusionSmall = GetPngIcon("fusion16");

    /// <summary>
    /// Static initializers run in declaration order, so this line must stay below Ok. If it came
    /// earlier, Ok would still be null here.
    /// </summary>
    public static readonly ImageSource OkSource = new BitmapImage(Icons.Ok);
}
