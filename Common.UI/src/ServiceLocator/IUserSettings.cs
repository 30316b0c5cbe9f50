namespace Common.UI.ServiceLocator
{
    /// <summary>
    /// The user's own settings, by section and key.
    /// </summary>
    public interface IUserSettings
    {
        string Get(string section, string key);

        void Set(string section, string key, string value);
    }
}
