using Common.Utils;

namespace Common.UI.ServiceLocator.Impl
{
    /// <summary>
    /// IUserSetting implementation for WPF applications
    /// </summary>
    public class UserSettings : IUserSettings
    {
        private readonly IniFile _iniFile;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettings" /> class.
        /// </summary>
        /// <param name="iniFile">IniFile to use</param>
        public UserSettings(IniFile iniFile)
        {
            _iniFile = iniFile;
        }

        /// <summary>
        /// Holds no state of its own, so every call goes straight to the IniFile passed in, which
        /// must not be null.
        /// </summary>
        public string Get(string section, string key)
        {
            return _iniFile.TryReadValue(section, key);
        }

        public void Set(string section, string key, string value)
        {
            _iniFile.WriteValue(section, key, value);
        }
    }
}
