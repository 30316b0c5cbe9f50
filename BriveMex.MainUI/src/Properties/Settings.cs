using System.Configuration;

namespace BriveMex.MainUI.Properties
{
    /// <summary>
    /// The program's settings in its config file: FusionPath is a machine setting (applicationSettings,
    /// edited on the machine settings page), the remembered login is the user's own (userSettings).
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// The folder that holds the Fusion executable.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string FusionPath => (string)this[nameof(FusionPath)];

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RememberUsername
        {
            get => (string)this[nameof(RememberUsername)];
            set => this[nameof(RememberUsername)] = value;
        }

        /// <summary>
        /// Stored encrypted (LoginService encrypts and decrypts it).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RememberPassword
        {
            get => (string)this[nameof(RememberPassword)];
            set => this[nameof(RememberPassword)] = value;
        }
    }
}
