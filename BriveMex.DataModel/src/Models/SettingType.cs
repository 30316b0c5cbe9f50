namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// How a setting is edited. Folder and Directory are one type, File and FilePath another.
    /// </summary>
    public enum SettingType
    {
        Text = 0,
        Normal = 1,
        FreeForm = 2,
        User = 3,
        Message = 4,
        ComboBox = 5,
        Custom = 6,
        Folder = 7,
        Directory = Folder,
        File = 8,
        FilePath = File,
    }
}
