/*
 * Defines the known application settings as static instances, each with a storage key, a
 * translated description and, for choice settings, the translated labels of its options. AllKeys
 * maps each key string to its instance for lookup. ToString returns the description through
 * TranslationObject's implicit conversion to string.
 */
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.Helpers
{
    public class SettingData
    {
        /// <summary>
        /// Both license entries share the same description text. Settings created without options,
        /// such as the URIs and refresh times, get an empty Options array from the params
        /// parameter.
        /// </summary>
        public static readonly SettingData FloatingLicenseServiceUri = new SettingData("License.FloatingServiceUri", GetTranslation.LicenseAuthServiceDescription);
        public static readonly SettingData LicenseAuthServiceUri = new SettingData("License.AuthServiceUri", GetTranslation.LicenseAuthServiceDescription);
        public static readonly SettingData ReportDefaultFolder = new SettingData("Report.DefaultFolder", GetTranslation.ReportDefaultFolder);
        public static readonly SettingData IgnoreUnitsByNameRegex = new SettingData("IgnoreUnitsByNameRegex", GetTranslation.IgnoreUnitsByNameRegex);
        public static readonly SettingData IgnoreUnitsByOrderCodeRegex = new SettingData("IgnoreUnitsByOrderCodeRegex", GetTranslation.IgnoreUnitsByOrderCodeRegex);
        public static readonly SettingData IgnoreUnitsByDescriptionRegex = new SettingData("IgnoreUnitsByDescriptionRegex", GetTranslation.IgnoreUnitsByDescriptionRegex);
        /// <summary>
        /// Options keep their declared order, here DontImport, Ask and Always at indices 0, 1 and
        /// 2.
        /// </summary>
        public static readonly SettingData ImportUnitsWithoutPrice = new SettingData("ImportUnitsWithoutPrice", GetTranslation.ImportUnitsWithoutPrice, GetTranslation.DontImport, GetTranslation.Ask, GetTranslation.Always);
        public static readonly SettingData GetState = new SettingData("GetState", GetTranslation.GetDeliveryBatchesState, GetTranslation.No, GetTranslation.Yes);
        public static readonly SettingData GetDesignPreviewImages = new SettingData("GetDesignPreviewImages", GetTranslation.GetDesignPreviewImages, GetTranslation.No, GetTranslation.Yes);
        public static readonly SettingData ShortRefreshTime = new SettingData("ShortRefreshTime", GetTranslation.ShortRefreshTime);
        public static readonly SettingData LongRefreshTime = new SettingData("LongRefreshTime", GetTranslation.LongRefreshTime);

        /// <summary>
        /// Static initializers run in text order, so the fields above are already set when this
        /// dictionary is built; placed above them, it would read nulls and throw on Key. A
        /// duplicate key would make Add throw during type initialization. Each of the eleven
        /// instances appears once.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, SettingData> AllKeys { get; } = new System.Collections.Generic.Dictionary<string, SettingData>
        {
            { FloatingLicenseServiceUri.Key, FloatingLicenseServiceUri },
            { LicenseAuthServiceUri.Key, LicenseAuthServiceUri },
            { ReportDefaultFolder.Key, ReportDefaultFolder },
            { IgnoreUnitsByNameRegex.Key, IgnoreUnitsByNameRegex },
            { IgnoreUnitsByOrderCodeRegex.Key, IgnoreUnitsByOrderCodeRegex},
            { IgnoreUnitsByDescriptionRegex.Key, IgnoreUnitsByDescriptionRegex },
            { ImportUnitsWithoutPrice.Key, ImportUnitsWithoutPrice },
            { GetState.Key, GetState },
            { ShortRefreshTime.Key, ShortRefreshTime },
            { LongRefreshTime.Key, LongRefreshTime },
            { GetDesignPreviewImages.Key, GetDesignPreviewImages }
        };

        TranslationObject _translationObject;

        public string Key { get; }
        public string[] Options { get; }

        public SettingData(string key, TranslationObject translationObject, params string[] options)
        {
            Key = key;
            _translationObject = translationObject;
            Options = options;
        }

        public override string ToString() => _translationObject;
    }
}
