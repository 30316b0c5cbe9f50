using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// File system helpers: temporary folders and file names that do not exist yet.
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// The user's temporary folder, or its sub-folder appName, created when missing.
        /// </summary>
        public static string GetTempPath(string appName = null)
        {
            var path = Path.GetTempPath();
            if (!string.IsNullOrEmpty(appName))
            {
                path = Path.Combine(path, appName);
            }
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder where the program of assembly keeps its UI settings: a folder named after
        /// the assembly in the user's local application data, created when missing.
        /// </summary>
        public static string GetUIConfigFolder(Assembly assembly)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), assembly.GetName().Name, "UIConfig");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Writes value into the application setting name (a setting element of the
        /// applicationSettings section) of the running program's config file.
        /// </summary>
        public static void ReplaceApplicationSetting(string name, string value)
        {
            var configFile = AppContext.GetData("APP_CONFIG_FILE") as string
                             ?? Assembly.GetEntryAssembly()?.Location + ".config";
            var document = XDocument.Load(configFile);
            var setting = document.Root?.Element("applicationSettings")?.Elements().SelectMany(x => x.Elements("setting"))
                .FirstOrDefault(x => (string)x.Attribute("name") == name);
            if (setting == null)
            {
                throw new InvalidOperationException($"The application setting {name} is not in {configFile}.");
            }

            var valueElement = setting.Element("value");
            if (valueElement == null)
            {
                valueElement = new XElement("value");
                setting.Add(valueElement);
            }
            valueElement.Value = value ?? string.Empty;
            document.Save(configFile);
        }

        /// <summary>
        /// Returns filePath when neither a file nor a folder has that name; otherwise the first
        /// free "name (2).ext", "name (3).ext", ... in the same folder.
        /// </summary>
        public static string MakeUnique(string filePath)
        {
            if (!File.Exists(filePath) && !Directory.Exists(filePath))
            {
                return filePath;
            }

            var folder = Path.GetDirectoryName(filePath) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);
            for (var i = 2; ; i++)
            {
                var candidate = Path.Combine(folder, $"{name} ({i}){extension}");
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
